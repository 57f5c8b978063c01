using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    public static class Properties
    {
        /// <summary>
        /// Key Exists in Aplication Properties
        /// </summary>
        /// <param name="propertyName">Property name.</param>
        /// <param name="shouldSecure">If set to <c>true</c> encrypt the key and value.</param>
        public static bool KeyExistInApplicationProperty(string propertyName, bool shouldSecure = false)
        {
            if (shouldSecure)
            {
                // Secure entries are stored under the encrypted key, so lookups must encrypt the
                // name the same way. This only works if Encrypt always gives the same output for
                // the same input.
                return Application.Current.Properties.ContainsKey(StringCipher.Encrypt(propertyName));
            }
            else
            {
                return Application.Current.Properties.ContainsKey(propertyName);
            }
        }

        /// <summary>
        /// Get property from Application Properties
        /// </summary>
        /// <returns>The application property.</returns>
        /// <param name="propertyName">Property name.</param>
        /// <param name="shouldSecure">If set to <c>true</c> decrypt the key and value.
        /// And return the value if found else null</param>
        public static object GetApplicationProperty(string propertyName, bool shouldSecure = false)
        {
            if (shouldSecure)
            {
                if (KeyExistInApplicationProperty(propertyName, true))
                {
                    // The stored value is decrypted and returned as a string, whatever type was
                    // originally saved.
                    return StringCipher.Decrypt(Convert.ToString(Application.Current.Properties[StringCipher.Encrypt(propertyName)]));
                }
            }
            else
            {
                if (KeyExistInApplicationProperty(propertyName))
                {
                    return Application.Current.Properties[propertyName];
                }
            }

            return null;
        }

        /// <summary>
        /// Sets the application property.
        /// </summary>
        /// <returns><c>true</c>, if application property was set, <c>false</c> otherwise.</returns>
        /// <param name="propertyName">Property name.</param>
        /// <param name="value">Value.</param>
        /// <param name="shouldSecure">If set to <c>true</c> then both <c>propertyName</c> and <c>value</c>, i.e.key and value
        /// pair will be encrypted.</param>
        public static bool SetApplicationProperty(string propertyName, object value, bool shouldSecure = false)
        {
            if (shouldSecure)
            {
                // The value is converted to a string before encryption, so its original type is
                // lost. Null becomes an empty string. This branch has no try/catch, so errors
                // reach the caller.
                Application.Current.Properties[StringCipher.Encrypt(propertyName)] = StringCipher.Encrypt(Convert.ToString(value));
                // The save is not awaited. The method returns true before the properties are
                // written.
                Application.Current.SavePropertiesAsync();
                return true;
            }
            else
            {
                try
                {
                    Application.Current.Properties[propertyName] = value;
                    Application.Current.SavePropertiesAsync();
                    return true;
                }
                catch (Exception exception)
                {
                    UI.View.App.EventLogManager.AddLog(TracingEvent.EXCEPTION, "Notification from date store exception:" + exception.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// Removes key and its value from the Application properties store
        /// </summary>
        /// <param name="propertyName">Property name.</param>
        public static void RemoveKey(string propertyName)
        {
            // Removes only the plain key. An entry stored with shouldSecure stays, because its key
            // is the encrypted name.
            Application.Current.Properties.Remove(propertyName);
        }
    }
}
