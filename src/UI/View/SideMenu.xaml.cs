/*
 * Builds and shows the app's side menu, fills in the signed-in employee's name and photo, and
 * checks for app updates when the page is created. GetSlideMenu turns application properties and
 * App.UserType into an ordered list of MasterPageItem entries, and RefreshMenu binds that list to
 * the ListView. The "HasNotification" property is shared state: the two MessagingCenter handlers
 * write it and then rebuild the menu, and GetSlideMenu reads it to choose the notification icon.
 * CheckForUpdate runs once from the constructor without being awaited and may replace the main
 * page or push a popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using BELLERA.BRIRITRO.TaskFlow.Core;
using XLabs.Forms.Controls;
using BELLERA.BRIRITRO.TaskFlow.Core.CustomRenderer;
using Rg.Plugins.Popup.Services;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Update;


namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    public partial class SideMenu : ContentPage
    {
        /// <summary>
        /// Public handle on the XAML list; RefreshMenu writes its ItemsSource, so it has to be set
        /// before any refresh.
        /// </summary>
        public ListView ListSideMenu;
        public SideMenu()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates SideMenuList, and precede
            // RefreshMenu, which dereferences ListSideMenu.
            ListSideMenu = SideMenuList;

            RefreshMenu();

            SetDetails();
            // Async void, so the constructor continues at its first await; its failures are caught
            // and logged inside, not raised here.
            CheckForUpdate();
            // Both handlers ignore the sender and message; the message name alone decides whether
            // the notification flag is set or cleared.
            MessagingCenter.Subscribe<string, string>(this, "UpdateNotification", UpdateNotification);
            MessagingCenter.Subscribe<string, string>(this, "UpdateNoNotification", UpdateNoNotification);
        }

        public void SetDetails()
        {
            LblEmpName.Text = App.Employee.Name.First + " " + App.Employee.Name.Last;
            // The image URL is plain concatenation: the WSDLURL value, then the service path, the
            // WEBSHOPID value and the employee id, with no separator added after WSDLURL.
            byte[] empImage = ImageUtils.GetByteFromUri(
                      Convert.ToString(
                          Properties.GetApplicationProperty("WSDLURL", true)) +
                                    "WebShopImageService.svc/Employee/" + Convert.ToString(Properties.GetApplicationProperty("WEBSHOPID", true)) + "/" + App.Employee.EmployeeId);

            // When no bytes come back, ImgPerson keeps whatever source it already had.
            if (empImage != null)
            {
                ImgPerson.Source = empImage.ToImageSource();
            }
        }

        public void RefreshMenu()
        {
            // Each call builds a new list and replaces ItemsSource rather than editing the bound
            // items.
            ListSideMenu.ItemsSource = GetSlideMenu();
        }


        /// <summary>
        /// Order is fixed: the Tasks, Bookings and Activities items ordered by the configured home
        /// screen, then the UserType 0 extras, then Notifications, Settings, About, Help, App Tour,
        /// Change Password and Sign Out.
        /// </summary>
        public IEnumerable<MasterPageItem> GetSlideMenu()
        {
            List<MasterPageItem> menuList = new List<MasterPageItem>();

            // Because GetDefaultHomePage maps unknown or missing HOMESCREEN values to BOOKINGS,
            // bookings lead whenever ShowBooking is true and HOMESCREEN isn't TASKS or ACTIVITIES.
            // The Tasks item is added in every branch.
            if (Convert.ToBoolean(Properties.GetApplicationProperty("ShowBooking", false)) && GetDefaultHomePage(Convert.ToString(Properties.GetApplicationProperty("HOMESCREEN", false))) == HomePage.BOOKINGS)//Booking Menu Renders FrommWebSettings Started
            {
                menuList.Add(GetBookingMenuItem());
                if (Convert.ToBoolean(Properties.GetApplicationProperty("SHOW_ACTIVITIES", false)))
                {
                    menuList.Add(GetActivityMenuItem());
                }
                menuList.Add(GetTaskMenuItem());
            }//FromWebSettings Ended
            else if (Convert.ToBoolean(Properties.GetApplicationProperty("SHOW_ACTIVITIES", false)) && GetDefaultHomePage(Convert.ToString(Properties.GetApplicationProperty("HOMESCREEN", false))) == HomePage.ACTIVITIES)//Booking Menu Renders FrommWebSettings Started
            {
                // Reached when activities are shown and are the home screen, but the booking
                // branch did not apply.
                menuList.Add(GetActivityMenuItem());
                if (Convert.ToBoolean(Properties.GetApplicationProperty("ShowBooking", false)))
                {
                    menuList.Add(GetBookingMenuItem());
                }
                menuList.Add(GetTaskMenuItem());
            }//FromWebSettings Ended
            else
            {
                // Fallback: Tasks first. Example: ShowBooking false, SHOW_ACTIVITIES true,
                // HOMESCREEN "TASKS" gives Tasks, then Activities.
                menuList.Add(GetTaskMenuItem());
                if (Convert.ToBoolean(Properties.GetApplicationProperty("ShowBooking", false)))
                {
                    menuList.Add(GetBookingMenuItem());
                }
                if (Convert.ToBoolean(Properties.GetApplicationProperty("SHOW_ACTIVITIES", false)))
                {
                    menuList.Add(GetActivityMenuItem());
                }
            }

            // UserType 0 also gets the unassigned-task and create-task entries.
            if (App.UserType == 0)
            {

                menuList.Add(new MasterPageItem()
                {
                    Title = AppResource.UnAssignedTask,
                    IconSource = "icn_menu_unassign_task.png",
                    TargetType = typeof(UnassignedTaskListPage),
                    IsNavigation = true,
                    AutomationID = "LblUnAssignedTask"
                });
                menuList.Add(new MasterPageItem()
                {
                    Title = AppResource.AddNewTask,
                    IconSource = "icn_menu_create_task.png",
                    TargetType = typeof(AddNewTaskPage),
                    IsNavigation = true,
                    AutomationID = "AddNewTask"
                });
            }

            MasterPageItem notification = new MasterPageItem()
            {
                Title = AppResource.Notifications,
                IconSource = "icn_menu_notification.png",
                TargetType = typeof(NotificationList),
                IsNavigation = true,
                AutomationID = "LblNotifications"
            };

            // A set flag only swaps the icon to the highlighted one; title and target stay the
            // same.
            if (Convert.ToBoolean(Properties.GetApplicationProperty("HasNotification", false)))
            {
                try
                {
                    notification.IconSource = "icn_topbar_notifications_highlighted.png";
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }

            menuList.Add(notification);
            menuList.Add(new MasterPageItem()
            {
                Title = AppResource.SettingsCaps,
                IconSource = "icn_menu_settings_default.png",
                TargetType = typeof(SettingsPage),
                IsNavigation = true,
                AutomationID = "LbSettings"
            });
            menuList.Add(new MasterPageItem()
            {
                Title = AppResource.AboutUsCaps,
                IconSource = "icn_menu_about_default.png",
                TargetType = typeof(AboutUsPage),
                IsNavigation = true,
                AutomationID = "LblAboutUs"
            });

            // Help has no target page and IsNavigation false, unlike the entries around it; Sign
            // Out below is built the same way.
            menuList.Add(new MasterPageItem()
            {
                Title = AppResource.HelpCaps,
                IconSource = "icn_menu_help_default.png",
                TargetType = null,
                IsNavigation = false,
                AutomationID = "LblHelp"
            });



            menuList.Add(new MasterPageItem()
            {
                Title = AppResource.AppTour,
                IconSource = "icn_menu_apptour_default.png",
                TargetType = typeof(HelpPage),
                IsNavigation = true,
                AutomationID = "LblAppTour"
            });
            menuList.Add(new MasterPageItem()
            {
                Title = AppResource.ChangePassword,
                IconSource = "ic_change_password.png",
                TargetType = typeof(PasswordChanged),
                IsNavigation = true,
                AutomationID = "LbPasswordChange"
            });

            menuList.Add(new MasterPageItem()
            {
                Title = AppResource.SignOutCaps,
                IconSource = "icn_menu_signout_default.png",
                TargetType = null,
                IsNavigation = false,
                AutomationID = "LblLogout"
            });

            return menuList;
        }

        /// <summary>
        /// Tasks, Bookings and Activities are built with IsNavigation false, unlike the fixed
        /// entries in GetSlideMenu.
        /// </summary>
        public MasterPageItem GetTaskMenuItem()
        {

            MasterPageItem masterPageItem = new MasterPageItem()
            {
                Title = Common.GetSentenceCase(AppResource.Tasks),
                IconSource = "icn_menu_tasks_default.png",
                TargetType = typeof(TaskListPage),
                IsNavigation = false,
                AutomationID = "LblTasks"
            };

            // UserType 0 replaces the sentence-case title with the capitalised resource string.
            if (App.UserType == 0)
            {
                masterPageItem.Title = AppResource.TasksCaps;
            }


            return masterPageItem;
        }

        public MasterPageItem GetBookingMenuItem()
        {
            MasterPageItem menuItem = new MasterPageItem()
            {
                Title = Common.GetSentenceCase(AppResource.Bookings),
                IconSource = "icn_menu_booking.png",
                TargetType = typeof(BookingListPage),
                IsNavigation = false,
                AutomationID = "LblBookings"
            };

            return menuItem;
        }

        public MasterPageItem GetActivityMenuItem()
        {
            MasterPageItem menuItem = new MasterPageItem()
            {
                Title = Common.GetSentenceCase(AppResource.Activities),
                IconSource = "ic_activities.png",
                TargetType = typeof(ActivityListPage),
                IsNavigation = false,
                AutomationID = "LblActivities"
            };

            return menuItem;
        }

        /// <summary>
        /// Exact, case-sensitive match; anything else, including null or "tasks" in lower case,
        /// falls to BOOKINGS.
        /// </summary>
        public HomePage GetDefaultHomePage(string item)
        {
            switch (item)
            {
                case "BOOKINGS":
                    return HomePage.BOOKINGS;
                case "TASKS":
                    return HomePage.TASKS;
                case "ACTIVITIES":
                    return HomePage.ACTIVITIES;
                default:
                    return HomePage.BOOKINGS;
            }
        }

        /// <summary>
        /// Looks for a newer build for this platform that supports the current service version and
        /// acts on at most one match.
        /// </summary>
        private async void CheckForUpdate()
        {
            try
            {


                string currentServiceVersion = Convert.ToString(Properties.GetApplicationProperty("SERVICEVERSION", true));
                int currentVersionCode = Common.GetVersionCode();
                // An empty or missing SERVICEVERSION skips the check entirely, so no repository
                // call is made.
                if (!string.IsNullOrEmpty(currentServiceVersion))
                {


                    IEnumerable<FireStoreDocument> collections = await DependencyService.Get<IFireStoreRepository<FireStoreDocument>>().GetAllAsync();
                    string updatefor;
                    // Update documents are tagged by platform letter: "i" for iOS, "a" for every
                    // other platform.
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        updatefor = "i";
                    }
                    else
                    {
                        updatefor = "a";
                    }

                    // Keeps only builds newer than the installed version code, newest first.
                    // Example: installed code 10 with platform documents 9, 11 and 12 leaves 12
                    // then 11.
                    List<FireStoreDocument> updates = collections.Where(m =>
                                                                       m.Updatefor.ToLower() == updatefor
                                                                    && m.Version_code > currentVersionCode
                                                              ).OrderByDescending(m => m.Version_code).ToList();

                    foreach (FireStoreDocument up in updates)
                    {
                        // A newer build is skipped unless its Wsdl_versions contains the current
                        // service version, so in the example 11 is used when 12 lacks it.
                        if ((up.Wsdl_versions).Contains(currentServiceVersion))
                        {

                            // Update type "f" with a download URL replaces the whole main page
                            // with UpdateApp. Without a URL, and for any other type, a popup is
                            // shown instead. Every path breaks, so only the first match is acted
                            // on.
                            if (up.Update_type.ToLower() == "f")
                            {
                                if (!string.IsNullOrEmpty(up.Downloadurl))
                                {
                                    var updatePage = new UpdateApp(up);
                                    Application.Current.MainPage = new NavigationPage(updatePage);
                                    break;
                                }
                                else
                                {

                                    await PopupNavigation.PushAsync(new PopUpUpdate(up));
                                    break;

                                }
                            }
                            else
                            {



                                await PopupNavigation.PushAsync(new PopUpUpdate(up));
                                break;
                            }
                        }

                    }


                }

            }
            catch (Exception ex)
            {
                // Any failure in the fetch, filter or navigation is only logged; the menu stays as
                // built.
                Logger.Log("Firestore Error : ", ex);
            }


        }


        private void UpdateNotification(string oModel, string message)
        {
            try
            {
                // The flag is stored first so the rebuilt menu picks the highlighted icon.
                Properties.SetApplicationProperty("HasNotification", true);
                // The rebuild is posted to the main thread because it sets the ListView's
                // ItemsSource.
                Device.BeginInvokeOnMainThread(() =>
                {
                    RefreshMenu();
                });
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception in UpdateNotification::--" + ex);
            }
        }

        private void UpdateNoNotification(string oModel, string message)
        {
            try
            {
                Properties.SetApplicationProperty("HasNotification", false);
                // Here the menu is rebuilt directly on the thread that delivered the message.
                RefreshMenu();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception in UpdateNotification::--" + ex);
            }
        }

    }
}
