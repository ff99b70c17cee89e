/*
 * Fills array properties by reflection. Start looks up a public property and builds MakeTArray
 * closed over the property's element type. It invokes that on a TestGeneric, stores the result
 * back through the property, and logs before and after.
 */
using System.Reflection;
using UnityEngine;

namespace GalraLio.MyGym.Core
{
    public class Test1 : MonoBehaviour
    {
        public int[] strArray { get; set; }
        public SomeClass[] SomeClasses { get; set; }

        public void Start()
        {
            strArray = new int[] {1, 2, 3};
            Debug.Log("Should be 1: " + strArray[0]);

            var test = new TestGeneric();
            var t = this.GetType(); 
            
            var info = t.GetProperty("strArray", BindingFlags.Instance | BindingFlags.Public);
            // For strArray the element type is int, so this resolves MakeTArray<int>, which
            // returns five zeros; the element logged below is therefore 0.
            var parserMethod = GetParserMethodForTypeOf(info);
            var parsedData = parserMethod.Invoke(test, new object[] {});
            // parsedData - результат выполнения. 

            info.SetValue(this, parsedData);
            
            Debug.Log("Should be empty: " + strArray[0]);
            // SomeClasses is still null here, so the null-conditional index yields null instead of
            // throwing.
            Debug.Log("Should be null:" + SomeClasses?[0]);

            var someClassesInfo = t.GetProperty("SomeClasses", BindingFlags.Instance | BindingFlags.Public);
            var someClassesParserMethod = GetParserMethodForTypeOf(someClassesInfo);
            var someClassesData = someClassesParserMethod.Invoke(test, new object[] { });
            someClassesInfo.SetValue(this, someClassesData);
            Debug.Log("Should be 12345: " + SomeClasses[0]);
        }

        /// <summary>
        /// GetElementType returns null for a non-array property. MakeGenericMethod then throws for
        /// null, or for a type without a public parameterless constructor, because MakeTArray
        /// requires new().
        /// </summary>
        private MethodInfo GetParserMethodForTypeOf(PropertyInfo propertyInfo)
        {
            var type = propertyInfo.PropertyType.GetElementType();
            var method = typeof(TestGeneric).GetMethod("MakeTArray", BindingFlags.Instance | BindingFlags.Public);
            return method.MakeGenericMethod(type);
        }

        public class SomeClass
        {
            public override string ToString()
            {
                return "12345";
            }
        }
    }
}
