/*
 * A Unity behaviour that checks, through logs on Start, that reflection can fill an array
 * property. It does this by invoking TestGeneric.MakeTArray closed over the property's element
 * type. TestGeneric builds arrays of five new instances of any type that has a parameterless
 * constructor.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace GalraLio.MyGym.Core
{
    public class Test1 : MonoBehaviour
    {
        public int[] strArray { get; set; }
        
        public void Start()
        {
            strArray = new int[] { 1, 2, 3 };
            
            Debug.Log("Should be 1: " + strArray[0]);
            
            var tg = new TestGeneric();
            
            var t = GetType();
            var prop = t.GetProperty("strArray", BindingFlags.Public | BindingFlags.Instance);
            var method = GetParserMethodForTypeOf(prop);
            // MakeTArray takes no arguments, so an empty argument array is passed. For strArray
            // the result is an int[5] of zeros boxed as object.
            var data = method.Invoke(tg, new object[0]);
            
            prop.SetValue(this, data);
            
            // After SetValue, strArray holds five default ints, so element 0 is 0.
            Debug.Log("Should be empty: " + strArray[0]);

            // SomeClasses is still null here, so the null-conditional index yields null and
            // nothing follows the colon.
            Debug.Log("Should be null:" + SomeClasses?[0]);
            
            prop = t.GetProperty("SomeClasses", BindingFlags.Public | BindingFlags.Instance);
            method = GetParserMethodForTypeOf(prop);
            data = method.Invoke(tg, new object[0]);
            
            prop.SetValue(this, data);
            
            Debug.Log("Should be 12345: " + SomeClasses[0]);
        }

        private MethodInfo GetParserMethodForTypeOf(PropertyInfo propertyInfo)
        {
            // Gives the element type of an array property, for example int for int[]. It is null
            // for a non-array property.
            var targetType = propertyInfo.PropertyType.GetElementType();
            var method = typeof(TestGeneric).GetMethod("MakeTArray", BindingFlags.Public | BindingFlags.Instance);
            return method.MakeGenericMethod(targetType);
        }

        public SomeClass[] SomeClasses { get; set; }

        public class SomeClass
        {
            public override string ToString()
            {
                return "12345";
            }
        }
    }

    public class TestGeneric
    {
        public T[] MakeTArray<T>() where T : new()
        {
            return MakeTEnum<T>().ToArray();
        }

        public IEnumerable<T> MakeTEnum<T>() where T : new()
        {
            // Yields exactly five fresh instances; the count is fixed.
            for (int i = 0; i < 5; i++)
            {
                yield return new T();
            }
        }
    }
}
