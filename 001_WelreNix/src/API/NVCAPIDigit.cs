/*
 * Serializable description of one digital input of a unit: its number, the labels of its two
 * states, a type code, and whether it is the ignition input; DigitTypeString turns the type code
 * into display text.
 */
using System.Runtime.Serialization;

namespace WelreNix.API
{
    [DataContract(Namespace = "")]
    public class NVCAPIDigit
    {
        [DataMember]
        public int Digit;

        [DataMember]
        public string State0;

        [DataMember]
        public string State1;

        [DataMember]
        public int DigitType;

        [DataMember]
        public bool IsIgnition;

        public string DigitTypeString
        {
            get
            {
                // Types 1 to 5 show a fixed resource text; 0, 100 and any other code show both
                // state labels joined by " / ".
                switch(DigitType)
                {
                    case 0:
                    case 100:
                        return State0 + " / " + State1;
                    case 1:
                        return AppResources.DoorOpen;
                    case 2:
                        return AppResources.GasCapOpen;
                    case 3:
                        return AppResources.RouteTypeChange;
                    case 4:
                        return AppResources.Alarm;
                    case 5:
                        return AppResources.Panic;
                    default:
                        return State0 + " / " + State1;
                }
            }
        }
    }
}
