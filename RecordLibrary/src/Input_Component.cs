/*
 * Serializable data contract for one component: a type string plus x and y coordinate lists, with
 * a shallow Clone.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RecordLibrary
{
    // input
    // component inside
    [DataContractAttribute]
    public class Input_Component
    {
        [DataMemberAttribute]
        public string type { get; set; }

        [DataMemberAttribute]
        public List<double> x { get; set; }

        [DataMemberAttribute]
        public List<double> y { get; set; }

        public object Clone()
        {
            // MemberwiseClone copies references, so the clone shares its x and y lists with the
            // original.
            return this.MemberwiseClone();
        }
    }
}
