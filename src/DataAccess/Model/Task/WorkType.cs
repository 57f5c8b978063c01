/*
 * Task work type that can be ticked in a list and links to its work group and employees.
 */
using System.Collections.Generic;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task
{
    public class WorkType
    {
        public string Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public bool IsSelected { get; set; }

        /// <summary>
        /// The image follows IsSelected: the checked icon when it is true, the unchecked icon
        /// otherwise.
        /// </summary>
        public string CheckBoxImg { get { return IsSelected ? "icn_checked.png" : "icn_unchecked.png"; } }
        public WorkGroup WorkGroup { get; set; }
        public IList<Employees> Employees { get; set; }
    }
}
