/*
 * Track position that adds a Distance value to the base position; the label converts it from
 * metres to kilometres.
 */
using System;

using System.Runtime.Serialization;
using NavCenterCore.Utils;

namespace WelreNix.API
{
    [DataContract(
        Namespace = ""
        )]
    public class NVCAPITrackPosition : NVCAPIPosition
    {
        [DataMember]
        public Double Distance;



        public String InfoLabel
        {
            get
            {
                return String.Format("{0}", "Label?");
            }
        }

        public String DetailsLabel
        {
            get
            {
             // Example: a Distance of 15320 is shown as 15.3 km after the date and speed.
             return String.Format("{0} | {1} km/h | {2} km", 
                                                NavCenterCore.Utils.Date.GetShortDateTimeWithoutYear(this.Date), 
                                                 Speed, 
                                                Math.Round(Distance / 1000, 1));
            }
        }


    }
}
