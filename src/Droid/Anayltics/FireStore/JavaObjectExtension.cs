/*
 * Reads a public Instance property from a bridged Java object by reflection, returning null when
 * that property is absent or its value is not a T.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace BELLERA.BRIRITRO.TaskFlow.Droid.Anayltics.FireStore
{
    public static class JavaObjectExtension
    {
        public static T Cast<T>(this Java.Lang.Object obj)
            where T : class
        {
            var propInfo = obj.GetType().GetProperty("Instance");
            return propInfo == null ? null : propInfo.GetValue(obj, null) as T;
        }
    }
}
