/*
 * Data contract for a text write operation, adding a serialized list of OStart_inputUnit entries
 * to the user, container and container type handled by the base class.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RecordLibrary
{
    #region operation

    // write
    [DataContractAttribute]
    public class MyScriptOperation_Write_Text : MyScriptOperation_Write
    {
        [DataMemberAttribute]
        public List<OStart_inputUnit> inputUnits { get; set; }

        /// <summary>
        /// Only forwards arguments to the base; inputUnits stays null until a caller assigns it.
        /// </summary>
        public MyScriptOperation_Write_Text(string _userId, string _containerId, string _containerType)
            : base(_userId, _containerId, _containerType)
        {

        }
    }

    #endregion operation


}
