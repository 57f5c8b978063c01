using BELLERA.BRIRITRO.TaskFlow.Core;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess
{
    /// <summary>
    /// Application property keys of the shop connection, the same keys as in Constant.
    /// </summary>
    public static class ConstantApp
    {
        public const string WEBSHOPURL = Constant.WEBSHOP_URL;
        public const string WEBSHOPID = Constant.WEBSHOP_ID;
        public const string WEBPASSWORD = Constant.WEB_PASSWORD;
        public const string SETTINGPIN = Constant.SETTING_PIN;
    }
}
