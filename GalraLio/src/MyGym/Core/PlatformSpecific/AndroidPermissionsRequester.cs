/*
 * Reads and requests Android runtime permissions through AndroidPermissionsManager, tracking each
 * one as a PermissionInfo holding its name and a granted flag. GetPermissionsState builds that
 * list from the current grant state. RequestPermissionsAsync takes the list, asks only for the
 * entries not yet granted, and updates those entries in place as grant or deny callbacks arrive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace GalraLio.MyGym.Core.PlatformSpecific
{
    public static class AndroidPermissionsRequester
    {
        public static List<PermissionInfo> GetPermissionsState(string[] neededPermissions)
        {
            var permissionsInfo = neededPermissions
                .Select(n =>
                {
                    var pi = new PermissionInfo();
                    pi.name = n;
                    pi.granted = AndroidPermissionsManager.IsPermissionGranted(n);
                    
                    return pi;
                })
                .ToList();
            
            return permissionsInfo;
        }

        public class PermissionInfo
        {
            public string name;
            public bool granted;
        }
        
        public static async Task<List<PermissionInfo>> RequestPermissionsAsync(List<PermissionInfo> permissions, int checkDelayPauseMs = 100)
        {
            // Counts the entries still awaiting an answer. Both local functions decrement it, so
            // the polling loop ends once each requested permission has been granted or denied. A
            // count of zero skips the request and returns the list unchanged.
            int pendingPermissionsCount = permissions.Count(pi => !pi.granted);
            
            if (pendingPermissionsCount > 0)
            {
                void OnPermissionGranted(string name)
                {
                    // Callback names that are not in the list are ignored and leave the count
                    // untouched.
                    var pi = permissions.FirstOrDefault(p => p.name == name);
                    if (pi != null)
                    {
                        pi.granted = true;
                        --pendingPermissionsCount;
                    }
                }
                
                void OnPermissionDenied(string name)
                {
                    var pi = permissions.FirstOrDefault(p => p.name == name);
                    if (pi != null)
                    {
                        pi.granted = false;
                        --pendingPermissionsCount;
                    }
                }
                
                var callback = new AndroidPermissionCallback(OnPermissionGranted, OnPermissionDenied);
                AndroidPermissionsManager.RequestPermission(permissions.Where(pi => !pi.granted).Select(pi => pi.name).ToArray(), callback);

                // Polls with no timeout, so the task completes only after a callback for every
                // pending entry. For example, with two pending and the default 100 ms, it checks
                // every 100 ms until both answers arrive.
                while (pendingPermissionsCount > 0)
                {
                    await Task.Delay(checkDelayPauseMs);
                }
            }

            return permissions;
        }
    }
}
