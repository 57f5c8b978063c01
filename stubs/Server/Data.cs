// Stand-in for the shop's TaskFlow web service: the data it keeps. The seed (data.json) is read once at start and
// kept in memory, so every change a call makes lives until the server stops. Where a record is more than the app
// sees, it extends the app's own model class with the few fields the service needs.
using System.Reflection;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using M = BELLERA.BRIRITRO.TaskFlow.DataAccess.Model;

namespace TaskFlowServer
{
    public class Store
    {
        public Shop Shop { get; set; }
        public List<Staff> Employees { get; set; } = new();
        public List<Group> WorkGroups { get; set; } = new();
        public List<Kind> WorkTypes { get; set; } = new();
        public List<M.Task.Language> Languages { get; set; } = new();
        public M.Task.GetEmployeeSkills Skills { get; set; }
        public List<M.Infrastructure.InfrastructureDetails> Infrastructures { get; set; } = new();
        public List<M.Locations.LocationDetails> Locations { get; set; } = new();
        public List<Job> Tasks { get; set; } = new();
        public List<Booking> Bookings { get; set; } = new();
        public List<M.BookingDetails.Rental> Rentals { get; set; } = new();
        public List<M.Activities.ActivityDetail> Activities { get; set; } = new();
        public List<Attendee> Participants { get; set; } = new();
        public List<M.Participant.Card> Cards { get; set; } = new();
        public List<Note> Notifications { get; set; } = new();
        public List<Release> Releases { get; set; } = new();

        /// <summary>
        /// Reads the seed. A date is written relative to today as "@D" + day offset + "T" + time
        /// (e.g. "@-1T09:30" is yesterday at 09:30), or as "@now" + minutes (e.g. "@now-90", "@now-0.5"),
        /// so the data always lies around the day the server starts.
        /// </summary>
        public static Store Load(string path)
        {
            var today = DateTime.Today;
            var now = DateTime.Now;
            string text = File.ReadAllText(path);
            text = Regex.Replace(text, "\"@D([+-]?\\d+)T(\\d\\d):(\\d\\d)\"", m =>
                "\"" + today.AddDays(int.Parse(m.Groups[1].Value)).AddHours(int.Parse(m.Groups[2].Value))
                    .AddMinutes(int.Parse(m.Groups[3].Value)).ToString("yyyy-MM-ddTHH:mm:ss") + "\"");
            text = Regex.Replace(text, "\"@now([+-]\\d+(\\.\\d+)?)?\"", m =>
                "\"" + now.AddMinutes(m.Groups[1].Success ? double.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture) : 0).ToString("yyyy-MM-ddTHH:mm:ss") + "\"");
            return JsonConvert.DeserializeObject<Store>(text, Json.Settings);
        }
    }

    public class Shop
    {
        public string Id { get; set; }
        public string Password { get; set; }
        public string ServiceVersion { get; set; }
        public string StorageVersion { get; set; }
        public string TaskFlowVersion { get; set; }
        public M.Configuration.Applicationconfiguration[] Configurations { get; set; }
    }

    /// <summary>An employee with the sign-in data and settings the service keeps for them.</summary>
    public class Staff
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public M.Login.Employee Employee { get; set; }
        public string Department { get; set; }
        public string Function { get; set; }
        public string Phone1 { get; set; }
        public string Phone2 { get; set; }
        public string Phone3 { get; set; }
        public List<string> WorkTypeIds { get; set; } = new();
        public List<string> SkillIds { get; set; } = new();
        public List<int> NotificationTypes { get; set; } = new();
        public List<string> PlaceIds { get; set; }
        public string DeviceToken { get; set; }
        public string LanguageCode { get; set; }
        public string Id => Employee.EmployeeId;
    }

    public class Group
    {
        public string Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public List<string> ResponsibleIds { get; set; } = new();
    }

    public class Kind
    {
        public string Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string WorkGroupId { get; set; }
    }

    /// <summary>A task: what the app saves, plus the booking, rental or activity day it belongs to and its comments.</summary>
    public class Job : M.Task.EmployeeTask
    {
        public string SubjectId { get; set; }
        public List<M.TaskComment.EmployeeTaskAttachment> Comments { get; set; } = new();
    }

    public class Booking : M.BookingDetails.BookingDetail
    {
        public bool IsOptional { get; set; }
    }

    /// <summary>A participant of one activity day.</summary>
    public class Attendee : M.Participant.ActivityDayParticipant
    {
        public Guid DayId { get; set; }
    }

    /// <summary>A notification: Kind is the NotificationType (0 task .. 3 booking comment), sent to EmployeeIds (all when empty).</summary>
    public class Note : M.Notification.EmployeeNotification
    {
        public int Kind { get; set; }
        public string CreatedById { get; set; }
        public List<string> EmployeeIds { get; set; } = new();
    }

    public static class Json
    {
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new ModelContract(),
            NullValueHandling = NullValueHandling.Ignore,
            MissingMemberHandling = MissingMemberHandling.Ignore
        };

        /// <summary>
        /// The app's model classes carry display properties that read the app's own state (the signed-in
        /// employee, the settings); those are left out. A property with its own getter and setter is read and
        /// written through the one field that holds its value (an amount, an end time), as it was received.
        /// </summary>
        private class ModelContract : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                if (member is PropertyInfo info
                    && info.DeclaringType.GetField($"<{info.Name}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic) == null)
                {
                    var fields = info.DeclaringType.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => f.FieldType == info.PropertyType && !f.Name.StartsWith("<")).ToList();
                    if (info.CanWrite && fields.Count == 1)
                    {
                        property.ValueProvider = new ReflectionValueProvider(fields[0]);
                        property.Readable = property.Writable = true;
                    }
                    else
                        property.Ignored = true;
                }
                return property;
            }
        }
    }
}
