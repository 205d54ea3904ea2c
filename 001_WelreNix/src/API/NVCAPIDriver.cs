/*
 * Data-contract record for a driver with id, name, phone and email; the empty namespace writes its
 * elements without an XML namespace.
 */
using System.Runtime.Serialization;

namespace WelreNix.API
{
    [DataContract(Namespace = "")]
    public class NVCAPIDriver
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Phone { get; set; }

        [DataMember]
        public string Email { get; set; }
    }
}
