/*
 * Wraps Unity's JsonUtility.FromJson so that any parse failure logs the target type's name and the
 * raw JSON before rethrowing.
 */
using UnityEngine;

namespace _GarmeRel.Scripts.Tools
{
    public class JsonUtility
    {
        public static T FromJson<T>(string jsonString)
        {
            try
            {
                return UnityEngine.JsonUtility.FromJson<T>(jsonString);
            }
            catch (System.Exception)
            {
                var type = typeof(T);
                Debug.LogErrorFormat("Error parsing JSON: type:[{0}] source JSON:[{1}]", type.Name, jsonString);
                // A bare throw rethrows the original exception and keeps its stack trace.
                throw;
            }
        }
    }
}
