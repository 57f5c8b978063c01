/*
 * Renders one infrastructure row of a grouped place list and reports taps through MessagingCenter.
 * The binding context is a GroupListPlaces: its InfraDetails supplies the text and check-box
 * state, and its Expanded flag picks the arrow icon. The check-box image keeps its state in
 * StyleId as "id|flag". On a tap, the handler reads that flag, flips it, writes it back to the
 * image and the model, and broadcasts it as "UpdateInfraStatus". A tap on the row grid broadcasts
 * "HeaderTapped" with the whole group instead.
 */
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Infrastructure;
using static BELLERA.BRIRITRO.TaskFlow.UI.ViewModel.PlaceFilterViewModel;
using System;
using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    public partial class InfraFastCell : ViewCell
    {
        private InfrastructureDetails _infrastructureDetails = null;
        private GroupListPlaces _groupListPlaces = null;
        /// <summary>
        /// Each recognizer is created once per cell and attached in the constructor, so a recycled
        /// cell keeps its handlers across rebinds.
        /// </summary>
        TapGestureRecognizer _tgr = new TapGestureRecognizer();
        TapGestureRecognizer _headerTapped = new TapGestureRecognizer();
        public InfraFastCell()
        {
            InitializeComponent();
            _tgr.Tapped += Tgr_Tapped;
            _headerTapped.Tapped += HeaderTapped;
            imgInfraSelected.GestureRecognizers.Add(_tgr);
            gridInfraMain.GestureRecognizers.Add(_headerTapped);
        }

        protected override void OnBindingContextChanged()
        {

            if (BindingContext != null)
            {                
                _groupListPlaces = BindingContext as GroupListPlaces;
                _infrastructureDetails = _groupListPlaces.InfraDetails;
            }

            if (_infrastructureDetails != null)
            {
                // The arrow shows Expanded only at bind time; HeaderTapped does not change it, so
                // the icon updates when the cell is bound again.
                imgStatus.Source = _groupListPlaces.Expanded ? "ic_arrow_down.png" : "ic_arrow_right.png";
                gridInfraMain.StyleId = _infrastructureDetails.Id;

                if (!string.IsNullOrEmpty(_infrastructureDetails.Description))
                {
                    infraName.Text = $"{_infrastructureDetails.Name} - {_infrastructureDetails.Description}";
                }
                else
                {
                    infraName.Text = _infrastructureDetails.Name;
                }
                // Encodes the entry for Tgr_Tapped; for example, Id "A7" with IsShow true gives
                // "A7|1".
                imgInfraSelected.StyleId = $"{_infrastructureDetails.Id}|{(_infrastructureDetails.IsShow ? 1 : 0)}";
                if (_infrastructureDetails.IsShow)
                {
                    imgInfraSelected.Source = "ic_check_box.png";
                }
                else
                {
                    imgInfraSelected.Source = "ic_check_box_outline_blank.png";
                }


            }

        }
        void Tgr_Tapped(object sender, EventArgs e)
        {
            var imgSelect = sender as Image;
            string infraId = imgSelect.StyleId.Split('|')[0];
            // Index 1 is the flag. If it equals Number.One, the entry is currently shown and gets
            // turned off; otherwise it gets turned on.
            if (imgSelect.StyleId.Split('|')[1] == Convert.ToString((int)Number.One))
            {
                imgSelect.Source = "ic_check_box_outline_blank.png";
                imgSelect.StyleId = infraId + "|" + Convert.ToString((int)Number.Zero);
                // Writing IsShow back to the model keeps the new state when the cell is rebound.
                this._infrastructureDetails.IsShow = false;
            }
            else
            {
                imgSelect.Source = "ic_check_box.png";
                imgSelect.StyleId = infraId + "|" + Convert.ToString((int)Number.One);
                this._infrastructureDetails.IsShow = true;
            }
            // The payload is the new StyleId, for example "A7|0" after unchecking.
            MessagingCenter.Send<InfraFastCell, string>(this, "UpdateInfraStatus", imgSelect.StyleId);
        }

        private void HeaderTapped(object sender, EventArgs e)
        {
            MessagingCenter.Send<InfraFastCell, GroupListPlaces>(this, "HeaderTapped", _groupListPlaces);
        }
    }
}
