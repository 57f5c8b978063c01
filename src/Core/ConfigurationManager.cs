/*
 * Keeps the webshop connection settings (URL, id and password) in one encrypted JSON file on
 * external storage. CreateOrUpdateConfigFile builds a ConfigModel from application properties,
 * serializes it, encrypts the whole JSON with StringCipher and writes it. LoadConfig reads the
 * file back, decrypts the JSON and then decrypts each of the three fields a second time. Both find
 * the file through GetFilePath, which also creates its folder.
 */
using System;
using System.IO;
using Java.IO;
using Newtonsoft.Json;
using BELLERA.BRIRITRO.TaskFlow;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Settings;
using Environment = System.Environment;
using File = Java.IO.File;
using FileNotFoundException = Java.IO.FileNotFoundException;


namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    public sealed class ConfigurationManager
    {
        #region Public methods

        /// <summary>
        ///     read the stored configuration file
        /// </summary>
        /// <returns></returns>
        public static ConfigModel LoadConfig()
        {
            ConfigModel _config = null;
            try
            {
                var _configFile = GetFilePath();
                var _derectoryFilepath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                // GetFilePath already returns an absolute path, and Path.Combine returns its
                // second argument when that one is rooted. So combinedPath is the external-storage
                // file, not a file in the Personal folder.
                var combinedPath = Path.Combine(_derectoryFilepath, _configFile);

                if (System.IO.File.Exists(combinedPath))
                {
                    var textJson = System.IO.File.ReadAllText(combinedPath);
                    // The result is null when the file is absent or when any decrypt or JSON step
                    // throws, so callers must handle null.
                    _config = JsonConvert.DeserializeObject<ConfigModel>(StringCipher.Decrypt(textJson));
                    _config.ConfigURL = StringCipher.Decrypt(_config.ConfigURL);
                    _config.WebshopId = StringCipher.Decrypt(_config.WebshopId);
                    _config.WebshopPwd = StringCipher.Decrypt(_config.WebshopPwd);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.ToString());
                _config = null;
            }

            return _config;
        }
        public static void CreateOrUpdateConfigFile()
        {
            var _path = GetFilePath();
            // The path is stored in the CONFIG_FILE_PATH property before the write, even if the
            // write later fails.
            Properties.SetApplicationProperty(Constant.CONFIG_FILE_PATH, _path);
            // Deleting first is needed because FileMode.OpenOrCreate does not truncate; shorter
            // new content would otherwise leave the tail of the old file behind.
            if (System.IO.File.Exists(_path))
                System.IO.File.Delete(_path);

            // Properties are looked up under the text StringCipher.Encrypt returns for each name,
            // so a value is found only if it was stored under exactly that key.
            ConfigModel _config = new ConfigModel()
            {
                ConfigURL = System.Convert.ToString(Properties.GetApplicationProperty(StringCipher.Encrypt("WEBSHOPURL"))),
                WebshopPwd = System.Convert.ToString(Properties.GetApplicationProperty(StringCipher.Encrypt("WEBPASSWORD"))),
                WebshopId = System.Convert.ToString(Properties.GetApplicationProperty(StringCipher.Encrypt("WEBSHOPID"))),

            };

            try
            {
                FileStream f = new FileStream(_path, FileMode.OpenOrCreate);
                StreamWriter w = new StreamWriter(f);

                w.WriteLine(StringCipher.Encrypt(JsonConvert.SerializeObject(_config)));
               
                w.Flush();
                w.Close();

            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.ToString());
                System.Console.ReadLine();
            }
        }

        /// <summary>
        /// Builds the path &lt;external storage&gt;/TaskFlow/Configuration/Taskflow.briritro and
        /// creates the missing folders; Mkdirs returns false without error when they already exist.
        /// </summary>
        static string GetFilePath()
        {
            string _file_path = null;
            string fileName = "/Taskflow.briritro";
            File dir = new File(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + ConfigFilePath);
            dir.Mkdirs();
            _file_path = new File(dir, fileName).ToString();            
            return _file_path;
        }
        private static string ConfigFilePath { get; set; } = "/TaskFlow/Configuration";
        #endregion
    }
}
