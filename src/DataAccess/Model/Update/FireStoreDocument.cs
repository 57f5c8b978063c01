/*
 * Update record for a release: its target, download URL, release id, update type, version code and
 * name, and the WSDL versions it supports.
 */
namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Update
{
    public partial class FireStoreDocument
    {
        public string Updatefor { get; set; }
        public string Downloadurl { get; set; }
        public int Release_id { get; set; }
        public string Update_type { get; set; }
        public int Version_code { get; set; }
        public string Version_name { get; set; }
        public string[] Wsdl_versions { get; set; }
    }
}
