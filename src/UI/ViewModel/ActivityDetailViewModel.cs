/*
 * Loads one activity through a chain of service calls: GetActivityDetails refreshes the activity,
 * then GetParticpantList counts the participants for the day, then GetActiveDayTasks fetches that
 * day's tasks and publishes them as "ActivityTask". Every step works on Days[0] of
 * ActivityDetailData as the active day. Each step is async void, so the chain runs by each call
 * starting the next one, and callers cannot await it. The loader shown at the start is hidden at
 * the end of the chain or where a step fails.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Activities;
using Acr.UserDialogs;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Participant;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task;
using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.UI.ViewModel
{
    public class ActivityDetailViewModel : BaseViewModel
    {
        public ActivityDetailViewModel(ActivityDetail activityDetail)
        {
            ActivityDetailData = activityDetail;
        }

        public ActivityDetail ActivityDetailData { get; set; }

        /// <summary>
        /// For Code "A1" and Name "Yoga" this gives "A1 - Yoga".
        /// </summary>
        public string ActivityTitle { get { return ActivityDetailData.Code + " - " + ActivityDetailData.Name; } }


        
        /// <summary>
        /// The setter raises no change event, so GetParticpantList raises it by hand after setting
        /// it to true.
        /// </summary>
        public bool IsParticipantCountVisible { get; set; }

        public string TaskLabel
        {
            get { return AppResource.Tasks.ToUpper(); }
        }

        public async void GetActivityDetails()
        {
            if (!Common.IsNetworkAvailable())
            {
                Common.ShowToast(AppResource.NoInternet, 2);
                return;
            }
            Common.DisplayLoader(true);
            try
            {
                // The request runs on a worker thread so the UI stays responsive; the activity id
                // is sent as the last argument.
                var response = await Task.Run(() => DataAccess.ServiceManager.ServiceManager.GetInstance().HttpRequest<FindActivityResponse>(SoapMethod.FindActivity, null, HttpMethod.GET, ActivityDetailData.Id.ToString()));
                if (response == null)
                {
                    Common.DisplayLoader(false);
                    Common.ShowToast(AppResource.ServiceIsNotAvailable, 2);
                    return;
                }

                // The refreshed activity replaces the local one but keeps the day already held, so
                // later steps still use the same day. If the response has no activities or the
                // local data has no days, this throws and the catch hides the loader.
                var ad = response.Activities[0];
                var d = ActivityDetailData.Days[0];
                ad.Days.Clear();
                ad.Days.Add(d);
                ActivityDetailData = ad;

                // Not awaited; the rest of the chain runs after this method returns.
                GetParticpantList();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                Common.DisplayLoader(false);
            }
            finally
            {

            }
        }

        public async void GetActiveDayTasks()
        {
            if (!Common.IsNetworkAvailable())
            {
                Common.ShowToast(AppResource.NoInternet, 2);
                return;
            }
            try
            {
                // The tasks are requested for the first day's id, with the activity task type.
                var request = new TaskListRequest()
                {
                    Type = Constant.TASK_TYPE_ACTIVITY,
                    SubjectId = ActivityDetailData.Days[0].Id.ToString(),
                };
                var response = await Task.Run(() => DataAccess.ServiceManager.ServiceManager.GetInstance().HttpRequest<TaskListResponse>(SoapMethod.GetTaskList, request, HttpMethod.GET, null));

                if (response == null)
                {
                    Common.ShowToast(AppResource.ServiceIsNotAvailable, 2);
                    return;
                }

                var taskList = response.EmployeeTasks.ToList();

                // Tasks go to subscribers as a message rather than a bound property.
                MessagingCenter.Send(this, "ActivityTask", taskList);

            }
            catch (Exception e)
            {

            }
            finally
            {
                // Hides the loader after success, a null response or an exception, but not after
                // the early return for no network.
                Common.DisplayLoader(false);
            }
        }

        private async void GetParticpantList()
        {
            if (!Common.IsNetworkAvailable())
            {
                Common.ShowToast(AppResource.NoInternet, 2);
                return;
            }
            try
            {
                var request = new GetActivityDayParticipantsRequest()
                {
                    ActiveDayId = ActivityDetailData.Days[0].Id,
                    Booked = true
                };
                
                var response = await Task.Run(() => DataAccess.ServiceManager.ServiceManager.GetInstance().HttpRequest<GetActivityDayParticipantsResponse>(SoapMethod.GetParticpantList, request, HttpMethod.GET, null));

                if (response == null)
                {
                    Common.ShowToast(AppResource.ServiceIsNotAvailable, 2);
                }
                else
                {
                    // With 5 participants of whom 3 have Attendance set, TotalParticipants is 5
                    // and ArrivedParticipants is 3.
                    var participants = response.Result.ActivityDayParticipants;
                    var activityDay = ActivityDetailData.Days[0];

                    activityDay.TotalParticipants = participants.Count;
                    activityDay.ArrivedParticipants = participants.FindAll(p=>p.Attendance).Count;

                    Common.DisplayLoader(false);
                    // The counts changed inside the same object, so a change event is raised here
                    // for the bindings to read them again.
                    OnPropertyChanged("ActivityDetailData");
                    IsParticipantCountVisible = true;
                    OnPropertyChanged("IsParticipantCountVisible");
                }
                // Runs whether or not the participant call returned data.
                GetActiveDayTasks();
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception in GetParticpantList");
                // The tasks are still fetched, and that call hides the loader.
                GetActiveDayTasks();
            }

        }
    }
}
