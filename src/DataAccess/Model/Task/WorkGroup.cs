/*
 * Describes a work group by id, code and name, together with its responsible people.
 */
using System.Collections.Generic;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Login;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task
{
    public class WorkGroup
    {
        public string Id { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Starts false on every new instance; the initializer only restates the default for bool.
        /// </summary>
        public bool IsShow { get; set; } = false;

        public IList<Responsibles> Responsibles { get; set; }
    }
}
