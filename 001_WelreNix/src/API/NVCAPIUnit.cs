/*
 * Serializable unit record with a label, type, vehicle and device codes, driver details, a custom
 * label and its digital inputs. The computed properties are not serialized. They decide whether
 * the type, driver, phone, e-mail and custom label count as present, and they build the display
 * labels from them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WelreNix.API
{
    [DataContract(Namespace = "")]
    public class NVCAPIUnit
    {
        [DataMember]
        public int UnitId { get; set; }

        [DataMember]
        public string Label { get; set; }

        [DataMember]
        public string Type { get; set; }

        [DataMember]
        public int VehicleType { get; set; }

        [DataMember]
        public int DeciceType { get; set; }

        [DataMember]
        public int DriverId { get; set; }

        [DataMember]
        public string DriverName { get; set; }

        [DataMember]
        public string CustomInfo { get; set; }

        [DataMember]
        public string DriverPhone { get; set; }

        [DataMember]
        public string DriverEmail { get; set; }

        [DataMember]
        public List<NVCAPIDigit> Digits { get; set; }

        public bool HasType
        {
            get
            {
                // Exact, case-sensitive comparison against the literal "Ismeretlen" without
                // trimming; a null Type counts as having a type.
                return Type != "Ismeretlen";
            }
        }

        public bool HasDriver
        {
            get
            {
                // Null, empty and the trimmed literal "Ismeretlen" count as no driver, but a
                // whitespace-only name still counts as a driver.
                return !string.IsNullOrEmpty(DriverName) && DriverName.Trim() != "Ismeretlen";
            }
        }

        public bool HasDriverPhone
        {
            get
            {
                // True only when the phone contains a non-whitespace character; HasDriverEmail and
                // HasCustomLabel apply the same test.
                return string.IsNullOrEmpty(DriverPhone) ? false : DriverPhone.Trim() != string.Empty;
            }
        }

        public bool HasDriverEmail
        {
            get
            {
                return string.IsNullOrEmpty(DriverEmail) ? false : DriverEmail.Trim() != string.Empty;
            }
        }

        public string InfoLabel
        {
            get
            {
                return HasType ? string.Format("{0} | {1}", Label, Type) : Label;
            }
        }

        public string InfoLabelWithDriverName
        {
            get
            {
                // The typed branch shows Label and the untyped branch shows LabelToShow. Neither
                // checks HasDriver, so an empty driver name yields "Label []".
                if (HasType)
                {
                    return string.Format("{0} [{1}] | {2}", Label, DriverName, Type);
                }
                else
                {
                    return string.Format("{0} [{1}]", LabelToShow, DriverName);
                }
            }
        }

        public string LabelToShow
        {
            get
            {
                // The trimmed CustomInfo replaces Label unless it is null, empty or only
                // whitespace.
                if (string.IsNullOrEmpty(CustomInfo))
                {
                    return Label;
                }
                else if (CustomInfo.Trim() == string.Empty)
                {
                    return Label;
                }
                else
                {
                    return CustomInfo.Trim();
                }
            }
        }

        public bool HasCustomLabel
        {
            get
            {
                return string.IsNullOrEmpty(CustomInfo) ? false : CustomInfo.Trim() != string.Empty;
            }
        }

        public bool IsElectricFuelBased
        {
            get
            {
                // Only vehicle type code 120 makes this true.
                return VehicleType == 120;
            }
        }
    }
}
