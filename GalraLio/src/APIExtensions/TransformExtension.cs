using System.Collections.Generic;
using System.Linq;

namespace APIExtensions{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public static class TransformExtension {
        /// <summary>
        /// A null transform is ignored; every descendant gets the layer, not only direct children.
        /// </summary>
        public static void SetLayerRecursive(this Transform transform, int layer){
            if (transform != null)
            {
                transform.gameObject.layer = layer;
                foreach (Transform child in transform)
                    SetLayerRecursive(child, layer);
            }
        }

		public static T GetComponentInChild<T>(this Transform transform,string childName)
			where T:class
		{
			if(transform!=null && childName!=null)
			{
				var child = transform.FindDeepChild(childName);
				if(child!=null)
				{
					return child.GetComponent<T>();
				}
			}
			return null;
		}

        public static Transform FindDeepChild(this Transform transform,string childName){
			if( transform != null && childName != null ){
				// Direct children are checked before any subtree, so a shallow match wins over a
				// deeper one.
				var ret = transform.Find( childName );
				if( ret != null )
					return ret;

				// Otherwise the first hit in sibling order, searched depth-first, is returned.
				foreach( Transform item in transform ){
					ret = item.FindDeepChild( childName );
					if( ret != null )
						return ret;
				}
			}
			return null;
		}

        public static GameObject[] FindDeepChildsWithTag(this Transform transform,string tag){
            // Stays null, so the method returns null rather than an empty array when nothing
            // matches.
            List<GameObject> res = null;

            if( transform != null && tag != null ){
                foreach( Transform item in transform )
                {
                    if(item!=null && item.gameObject!=null)
                    {
                        if(item.gameObject.CompareTag( tag ) )
                        {
                            if(res == null)
                               res = new List<GameObject>(16);
                            res.Add( item.gameObject );
                        }

                        var items = item.FindDeepChildsWithTag(tag );
                        if(items!=null){
                            if(res == null)
                                res = items.ToList();
                            else
                                res.AddRange(items);
                        }
                    }
                }
            }

            return res == null ? null : res.ToArray();
        }

        public static IEnumerable<GameObject> EnumerateDeepChildsWithTag(this Transform transform,string tag){
            if( transform != null && tag != null ){
                foreach( Transform item in transform ){
					if(item!=null && item.gameObject!=null)
					{
						// The starting transform is never tested, only its descendants, and
						// results are produced lazily.
						if(item.gameObject.CompareTag( tag ))
							yield return item.gameObject;
						
						foreach(var descendant in item.EnumerateDeepChildsWithTag(tag))
							yield return descendant;
					}
                }
            }
        }

		public static List<T> GetComponentsInChildsForObjectsWithTag<T>(this Transform transform, string tag, int reserve = 16){
			var res = new List<T>(reserve);

			foreach(var item in EnumerateDeepChildsWithTag( transform, tag ))
			{
				// This includes the tagged object itself, so a component under two nested tagged
				// objects is added twice.
				var components = item.GetComponentsInChildren<T>();
				if( components != null )
				{
					res.AddRange(components);
				}
			}

			return res;
		}

		/// <summary>
		/// Only direct children are checked; an empty prefix gives an empty array.
		/// </summary>
		public static Transform[] GetChildsWithNamePrefix(this Transform transform, string prefix){
			if( transform == null || prefix==null )
				return null;
			else if(prefix==string.Empty)
				return new Transform[0];

			List<Transform> res = null;
			foreach( Transform item in transform ){
				if(item.name.StartsWith(prefix))
				{
					if(res == null)
						res = new List<Transform>(16);
					res.Add(item);
				}
			}

            return res == null ? new Transform[0] : res.ToArray();
		}

        public static string GetScenePath(this Transform transform){
            // A root "World" with child "Player" gives "/World/Player".
            string result = "/" + transform.name;
            while( transform.parent != null ){
                transform = transform.parent;
                result = "/" + transform.name + result;
            }
            return result;
        }
    }
}
