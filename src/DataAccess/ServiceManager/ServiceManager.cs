/*
 * Sends JSON requests to the web API through one shared instance whose BaseUrl must be set by
 * InitService before any call. HttpRequest builds a new HttpClient for each call and adds fixed
 * headers. For GET and DELETE it puts the payload in the query string or appends an id to the
 * path; for POST and PUT it sends the payload as a JSON body. It blocks until the reply arrives
 * and deserializes the body into T. An unset base URL, a non-success status or any exception all
 * give default(T) instead of throwing, so callers must check for null.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using BELLERA.BRIRITRO.TaskFlow.UI.View;
using BELLERA.BRIRITRO.TaskFlow.Core;
using HttpMethod = BELLERA.BRIRITRO.TaskFlow.Core.HttpMethod;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.ServiceManager
{
    public class ServiceManager
    {
        #region Public Properties
        /// <summary>
        /// While this is null or empty, every HttpRequest returns default(T) without going to the
        /// network.
        /// </summary>
        public string BaseUrl { get; set; }

        #endregion

        #region Constructors
        /// <summary>
        /// Singleton implementation of Service Manager Class
        /// </summary>
        private static readonly ServiceManager _instance = new ServiceManager();

        /// <summary>
        /// This Method returns Instance of Service Manager Class
        /// </summary>
        public static ServiceManager GetInstance()
        {
            // Every caller shares one instance, so a BaseUrl set here affects all later requests.
            return _instance;
        }
        #endregion

        /// <summary>
        /// Initialize service manager
        /// </summary>
        /// <param name="baseUrl">Base Url of the Web Api</param>
        public void InitService(string baseUrl)
        {
            // BaseUrl is joined to the method's description with no separator added, so one of
            // them must supply the slash.
            this.BaseUrl = baseUrl;
        }

        /// <summary>
        /// Send an HTTP Request
        /// </summary>
        /// <typeparam name="T">Response Data Type</typeparam>
        /// <param name="apiMethod">Api method</param>
        /// <param name="jsonObject">Request object</param>
        /// <returns>Data Response</returns>
        public T HttpRequest<T>(SoapMethod apiMethod, object jsonObject = null, HttpMethod httpMethod = HttpMethod.GET, string entityId = null)
        {
            try
            {
                if (string.IsNullOrEmpty(this.BaseUrl))
                    return default(T);

                // The URL is BaseUrl plus the description of apiMethod. The timeout is three
                // minutes.
                HttpClient httpClient = new HttpClient
                {
                    BaseAddress = new Uri(this.BaseUrl + apiMethod.GetDescription()),
                    Timeout = new TimeSpan(0, 3, 0)
                };

                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // ApiKey and Password are read from application properties on every call, so a
                // change takes effect on the next request.
                httpClient.DefaultRequestHeaders.Add("ApiKey", Convert.ToString(Properties.GetApplicationProperty("WEBSHOPID", true)));
                httpClient.DefaultRequestHeaders.Add("Password", Convert.ToString(Properties.GetApplicationProperty("WEBPASSWORD", true)));
                httpClient.DefaultRequestHeaders.Add("RequestOrigin", "TaskFlow");
                httpClient.DefaultRequestHeaders.Add("Language", Common.GetLanguageIDForService());

                // This runs for every method; a null payload serializes to the text "null", which
                // POST or PUT would send as the body.
                var serializedData = JsonConvert.SerializeObject(jsonObject);

                // For GET and DELETE, query properties take precedence, and entityId is used only
                // when there is no payload; for example, entityId "42" gives ".../42".
                if (httpMethod == HttpMethod.GET || httpMethod == HttpMethod.DELETE)
                {
                    if (jsonObject != null)
                    {
                        // Any query already on the address is replaced by the one built from the
                        // payload's properties.
                        UriBuilder builder = new UriBuilder(httpClient.BaseAddress.ToString());
                        builder.Query = "?" + jsonObject.GetQueryString();
                        httpClient.BaseAddress = builder.Uri;
                    }
                    else if (entityId != null)
                        httpClient.BaseAddress = new Uri(httpClient.BaseAddress?.ToString() + "/" + entityId);
                }

                StringContent httpContent = new StringContent(serializedData, Encoding.UTF8, "application/json");
                Logger.Log("Req call : " + serializedData);
                if (App.EventLogManager.IsStartTracingEvents)
                    App.EventLogManager.AddLog(TracingEvent.SERVICE_CALL_START, apiMethod.GetDescription().Replace("/", string.Empty));

                HttpResponseMessage httpResponse = null;
                // Calling .Result blocks the calling thread until the request finishes or the
                // timeout ends.
                if (httpMethod == HttpMethod.GET)
                    httpResponse = httpClient.GetAsync(httpClient.BaseAddress).Result;
                else if (httpMethod == HttpMethod.POST)
                    httpResponse = httpClient.PostAsync(httpClient.BaseAddress, httpContent).Result;
                else if (httpMethod == HttpMethod.DELETE)
                    httpResponse = httpClient.DeleteAsync(httpClient.BaseAddress).Result;
                else if (httpMethod == HttpMethod.PUT)
                    httpResponse = httpClient.PutAsync(httpClient.BaseAddress, httpContent).Result;

                // On a non-success status the body is not read and default(T) is returned.
                if (httpResponse.IsSuccessStatusCode)
                {
                    string response = httpResponse.Content.ReadAsStringAsync().Result;
                    //Replace the type as notification type conflist with variable type
                    response = response.Replace("$type", "NotificationType");
                    // With these settings, null values and JSON members the type does not have are
                    // skipped, so partial replies still bind.
                    var settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore, MissingMemberHandling = MissingMemberHandling.Ignore };
                    Logger.Log("Res call : " + response);
                    if (App.EventLogManager.IsStartTracingEvents)
                        App.EventLogManager.AddLog(TracingEvent.SERVICE_CALL_END, apiMethod.GetDescription());
                    return JsonConvert.DeserializeObject<T>(response, settings);
                }
                else
                {
                    return default(T);
                }
            }
            catch (Exception ex)
            {
                // Errors such as timeouts, network failures or bad JSON are logged, traced if
                // tracing is on, and turned into default(T).
                Logger.Log("Error in HttpPostRequest : ", ex);
                if (App.EventLogManager.IsStartTracingEvents)
                    App.EventLogManager.AddLog(TracingEvent.SERVICE_CALL_ERROR, ex.Message);
                return default(T);
            }
        }
    }
}
