/*
 * Response listing the application configurations. Each is tied to an application id and name,
 * flagged as administrator or not, and carries a Config whose only setting is SettingAuthPin.
 */
using System;
using Newtonsoft.Json;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Common;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Configuration
{
    public class GetApplicationConfigurationsResponse : CommonResponse
    {
        public Applicationconfiguration[] ApplicationConfigurations { get; set; }
    }

    public class Applicationconfiguration
    {
        public string Type { get; set; }
        public string Id { get; set; }
        public string ApplicationId { get; set; }
        public string ApplicationName { get; set; }
        public bool IsAdministratorConfig { get; set; }
        public Config Config { get; set; }
    }

    public class Config
    {
        public string SettingAuthPin { get; set; }
    }
}
