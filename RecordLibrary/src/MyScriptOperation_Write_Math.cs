/*
 * Data contract for a math write operation, adding a serialized list of timed input components to
 * the user, container and container type the base class takes.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RecordLibrary
{
    #region operation

    // write
    [DataContractAttribute]
    public class MyScriptOperation_Write_Math : MyScriptOperation_Write
    {
        [DataMemberAttribute]
        public List<Input_TimedComponent> components { get; set; }

        /// <summary>
        /// Only forwards arguments to the base; components stays null until a caller assigns it.
        /// </summary>
        public MyScriptOperation_Write_Math(string _userId, string _containerId, string _containerType)
            : base(_userId, _containerId, _containerType)
        {

        }
    }

    #endregion operation


}
