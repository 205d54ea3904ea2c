/*
 * Serializable pairing of a unit with a fuel type code and a fuel consumption norm.
 */
using System.Runtime.Serialization;

namespace WelreNix.API
{
    [DataContract(Namespace = "")]
    public class NVCAPIUnitFuelInfo
    {
        [DataMember]
        public NVCAPIUnit Unit;

        [DataMember]
        public int FuelType;

        [DataMember]
        public double FuelConsumptionNorm;
    }
}
