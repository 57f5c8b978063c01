namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    /// <summary>
    /// HTTP verb of a web service call.
    /// </summary>
    public enum HttpMethod
    {
        GET,
        POST,
        PUT,
        DELETE
    }
}
