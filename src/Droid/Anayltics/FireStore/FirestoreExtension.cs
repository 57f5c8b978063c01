/*
 * Bridges Firestore's Java callback API to .NET tasks. Each Get call is given an
 * OnCompleteEventHandleListener, which completes a TaskCompletionSource with either the result or
 * the failure's exception. Cast turns each document into a .NET object: it creates T through its
 * parameterless constructor, then copies every Firestore field into the property named after that
 * field with its first letter upper-cased, converting values through the _typeMapper table.
 */
using Android.Gms.Tasks;
using Android.Runtime;
using Firebase.Firestore;
using Java.Lang;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BELLERA.BRIRITRO.TaskFlow.Droid.Anayltics.FireStore
{
    public static class FirestoreExtension
    {
        public static Task<T> GetDocumentAsync<T>(this DocumentReference reference) where T : class
        {
            var tcs = new TaskCompletionSource<T>();
            reference.Get()
                .AddOnCompleteListener(new OnCompleteEventHandleListener(obj =>
                {
                    if (obj.IsSuccessful)
                    {
                        // GetResult returns a bridged Java object, so JavaCast is used to view it
                        // as a DocumentSnapshot before mapping.
                        var queryDocumentSnapshot = obj.GetResult(Class.FromType(typeof(DocumentSnapshot))).JavaCast<DocumentSnapshot>();
                        tcs.SetResult(Cast<T>(queryDocumentSnapshot));
                    }
                    else
                    {
                        tcs.SetException(obj.Exception);
                    }
                }));
            return tcs.Task;
        }

        public static Task<IEnumerable<T>> GetCollectionAsync<T>(this CollectionReference reference) where T : class
        {
            var tcs = new TaskCompletionSource<IEnumerable<T>>();
            reference.Get().AddOnCompleteListener(new OnCompleteEventHandleListener(obj =>
            {
                if (obj.IsSuccessful)
                {
                    var docs = obj.GetResult(Class.FromType(typeof(QuerySnapshot))).JavaCast<QuerySnapshot>();
                    // ToList runs every Cast inside the callback before the task completes, not
                    // lazily when the caller enumerates.
                    tcs.SetResult(docs.Documents.Select(doc => Cast<T>(doc)).ToList());
                }
                else
                {
                    tcs.SetException(obj.Exception);
                }
            }));
            return tcs.Task;
        }
        private static T Cast<T>(DocumentSnapshot doc)
        {
            // T must have a public parameterless constructor; this call sits outside the try, so
            // that failure reaches the caller.
            T obj = Activator.CreateInstance<T>();
            string msgErr;
            try
            {
                IDictionary<string, Java.Lang.Object> dic = doc.Data;
                foreach (string key in dic.Keys)
                {
                    // Example: the field name maps to the property Name, and the field
                    // wsdl_versions maps to Wsdl_versions.
                    var title = key.First().ToString().ToUpper() + key.Substring(1, key.Length - 1);
                    System.Reflection.PropertyInfo prop = typeof(T).GetProperty(title);
                    // A field with no matching property is skipped, so the fields after it are
                    // still read.
                    if (prop == null) continue;
                    var type = prop.PropertyType;
                    // wsdl_versions is the one field read as a list; it is round-tripped through
                    // JSON into a string array instead of going through _typeMapper.
                    bool isArray = key == "wsdl_versions";
                    if (isArray)
                    {
                        var values = dic[key];
                        var json = JsonConvert.SerializeObject(values);
                        var strArr = JsonConvert.DeserializeObject<string[]>(json);
                        prop.SetValue(obj, strArr);
                    }
                    else
                    {
                        // A property type missing from _typeMapper throws KeyNotFoundException,
                        // and a value of another Java type fails the cast; either exception lands
                        // in the catch and leaves the remaining fields unset.
                        prop.SetValue(obj, _typeMapper[type](dic[key]));
                    }

                }
            }
            catch (System.Exception ex)
            {
                // An exception ends the field loop, and the partly filled object is still
                // returned; the message is kept only in a local variable.
                msgErr = ex.Message;
            }

            return obj;
        }

        /// <summary>
        /// Maps a .NET property type to a converter for the Java value Firestore returns: bool and
        /// int unwrap Java boxes, string uses ToString, and object passes the Java object through
        /// unchanged.
        /// </summary>
        private static Dictionary<System.Type, Func<Java.Lang.Object, object>> _typeMapper =
            new Dictionary<System.Type, Func<Java.Lang.Object, object>>
            {
                { typeof(bool), obj => ((Java.Lang.Boolean)obj).BooleanValue() },
                { typeof(string), obj => obj.ToString() },
                { typeof(int), obj => ((Java.Lang.Number)obj).IntValue() },
                { typeof(string[]), obj => (Java.Lang.String[])obj },
                { typeof(object), obj => obj }
            };
    }
}
