/*
 * Holds a location read from JSON (id, code, name, address) plus a selection flag for display.
 * LocationName uses the address's location name when it is present and otherwise builds one from
 * the name parts. Setting IsShow switches the checkbox image and raises a change notification for
 * it.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Locations
{
    public class LocationDetails : INotifyPropertyChanged
    {
        [JsonProperty("id")]
        public Guid Id { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("name")]
        public Name Name { get; set; }

        [JsonProperty("address")]
        public Address Address { get; set; }

        private bool _isShow = true;
        public bool IsShow
        {
            get => _isShow; set
            {
                _isShow = value;
                // Raises the event for IsShowImage, not IsShow, because the image path is derived
                // from _isShow; bindings to IsShow get no notification.
                OnPropertyChanged(nameof(IsShowImage));
            }
        }


        public string LocationName
        {
            get
            {
                // Address and Name must be non-null here or this getter throws.
                if (string.IsNullOrEmpty(this.Address.LocationName))
                {
                    string value = string.Empty;
                    if (string.IsNullOrEmpty(this.Name.First) == false)
                    {
                        value += this.Name.First;
                    }
                    if (string.IsNullOrEmpty(this.Name.Middle) == false)    
                    {
                        // Spaces go only between non-empty parts, so First "Ann", empty Middle and
                        // Last "Lee" give "Ann Lee"; all empty gives an empty string.
                        if (value.Length > 0) value += " ";
                        value += this.Name.Middle;
                    }
                    if(string.IsNullOrEmpty(this.Name.Last) == false)
                    {
                        if (value.Length > 0) value += " ";
                        value += this.Name.Last;
                    }
                    return value;
                }
                else
                {
                    return this.Address.LocationName;
                }
            }
        }
        public string IsShowImage => _isShow ? "ic_check_box.png" : "ic_check_box_outline_blank.png";


        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
