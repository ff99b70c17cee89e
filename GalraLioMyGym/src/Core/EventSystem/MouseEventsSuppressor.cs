/*
 * Finds Unity's internal UnityEngine.SendMouseEvents type by reflection in the engine assembly. It
 * invokes that type's non-public static SetMouseMoved method once at Start and then on every
 * Update. It also replaces the type's non-public static m_CurrentHit array with an empty array of
 * the same element type. If the type or the method is not found, it logs a warning and stays idle.
 * If only the field is missing, the array replacement is skipped.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace Core.EventSystem
{
    public class MouseEventsSuppressor : MonoBehaviour
    {
        private static readonly string className = "UnityEngine.SendMouseEvents";
        private static readonly string methodName = "SetMouseMoved";
        private static readonly string hitsArrayName = "m_CurrentHit";
        
        private Action setMouseMoved;

        private void Start()
        {
            var _assembly = typeof (MonoBehaviour).Assembly;
            var _sendMouseEventsType = _assembly.GetType(className);
            if (_sendMouseEventsType == null)
            {
                Debug.LogWarningFormat("Cannot find type {0} in assembly '{1}'.", className, _assembly.FullName);
                return;
            }
            
            var _setMouseMovedMethodInfo = _sendMouseEventsType.GetMethod(methodName, BindingFlags.Static | BindingFlags.NonPublic);
            if (_setMouseMovedMethodInfo == null)
            {
                Debug.LogWarningFormat("Cannot find method {0} in a type {1}.", methodName, className);
                return;
            }
            
            // The delegate is cached so Update can call it without reflection. Update's null check
            // keeps the component idle when Start returned early.
            setMouseMoved = (Action)Delegate.CreateDelegate(typeof(Action), _setMouseMovedMethodInfo);
            setMouseMoved();
            
            var _currentHitField = _sendMouseEventsType.GetField(hitsArrayName, BindingFlags.Static | BindingFlags.NonPublic);
            if (_currentHitField == null)
            {
                Debug.LogWarningFormat("Cannot find field {0} in a type {1}.", hitsArrayName, className);
                return;
            }
            
            _currentHitField.SetValue(null, Array.CreateInstance(_currentHitField.FieldType.GetElementType(), 0));
        }

        private void Update()
        {
            setMouseMoved?.Invoke();
        }
    }
}
