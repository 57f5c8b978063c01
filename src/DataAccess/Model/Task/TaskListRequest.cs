/*
 * Request for an employee's task list. Every filter, including the From and Until dates, the work
 * groups and the type, is sent as a string, and only AssignType is an integer.
 */
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Common;
using System;
using System.Collections.Generic;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task
{
    /// <summary>
    /// Employee Task List request
    /// </summary>
    public class TaskListRequest
    {
        public string Id { get; set; }
        public string EmployeeId { get; set; }
        public string From { get; set; }
        public string Until { get; set; }
        public string WorkGroups { get; set; }
        public int AssignType { get; set; }
        public string  SubjectId { get; set; }
        public string Type { get; set; }
    }

}
