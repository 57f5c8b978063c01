using System;
using System.Threading.Tasks;
using System.Windows.Input;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.BookingDetails;
using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.UI.ViewModel
{
    /// <summary>
    /// View model of RentalDetailPage. The page's XAML creates it, so the rental order id comes in
    /// through SetRentalOrderID first; the page is told of loaded data by "BookingData" and of a
    /// failed load by "Error".
    /// </summary>
    public class RentalDetailPageViewModel : BaseViewModel
    {
        #region Properties
        private static string _rentalOrderId;

        private Rental _rentalDetail;

        public Rental RentalDetail
        {
            get { return _rentalDetail; }
            set
            {
                _rentalDetail = value;
                OnPropertyChanged();
            }
        }

        public ICommand RentalDetails { get; }
        #endregion

        #region Constructors
        public RentalDetailPageViewModel()
        {
            RentalDetails = new Command(GetRentalDetails);
            GetRentalDetails();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Sets the rental order the next created view model loads.
        /// </summary>
        public static void SetRentalOrderID(string rentalOrderId)
        {
            _rentalOrderId = rentalOrderId;
        }

        /// <summary>
        /// Loads the rental with its order lines and linked tasks.
        /// </summary>
        private async void GetRentalDetails()
        {
            if (!Common.IsNetworkAvailable())
            {
                Common.ShowToast(AppResource.NoInternet, 2);
                return;
            }
            Common.DisplayLoader(true);
            try
            {
                var request = new RentalDetailRequest { RentalOrderID = _rentalOrderId };
                var response = await Task.Run(() => DataAccess.ServiceManager.ServiceManager.GetInstance().HttpRequest<RentalDetailResponse>(SoapMethod.GetRentalDetail, request, HttpMethod.GET));
                if (response?.Result == null)
                {
                    Common.DisplayLoader(false);
                    MessagingCenter.Send(this, "Error", _rentalOrderId);
                    return;
                }

                RentalDetail = response.Result;

                MessagingCenter.Send(this, "BookingData", string.Empty);
            }
            catch (Exception e)
            {
                Logger.Log("Error in GetRentalDetails : ", e);
                Common.DisplayLoader(false);
            }
        }
        #endregion
    }
}
