/*
 * Maps a from-until span from JSON and makes an end at midnight read as the last second of the day
 * before.
 */
using Newtonsoft.Json;
using System;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Activities
{
    public class Period
    {
        private DateTimeOffset _until;

        [JsonProperty("from")]
        public DateTimeOffset From { get; set; }

        [JsonProperty("until")]
        public DateTimeOffset Until
        {
            get
            {
                // The check looks only at hours and minutes and writes the result back, so each
                // read within the 00:00 minute removes one more second. An exact midnight
                // therefore moves once to 23:59:59 and then stays. MinValue, the unset default, is
                // left alone.
                if (_until != DateTimeOffset.MinValue && _until.ToString("HH:mm").Equals("00:00"))
                {
                    _until = _until.AddSeconds(-1);
                }


                return _until;
            }

            set => _until = value;

        }

    }
}
