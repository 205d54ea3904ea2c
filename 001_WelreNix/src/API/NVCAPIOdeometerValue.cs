/*
 * Data-contract record of one odometer reading with id, date and value, serialized without an XML
 * namespace.
 */
using System;
using System.Runtime.Serialization;

namespace WelreNix.API
{
    [DataContract(Namespace = "")]
    public class NVCAPIOdeometerValue
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public DateTime Date { get; set; }

        [DataMember]
        public double Value { get; set; }
    }
}
