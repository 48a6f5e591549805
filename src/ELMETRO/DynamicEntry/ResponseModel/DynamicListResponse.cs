/*
 * Adds a ToJson method that serializes the whole response, inherited members included, as indented
 * JSON through Newtonsoft.Json.
 */
namespace ELMETRO.DynamicEntry.ResponseModel
{
    using Newtonsoft.Json;
    using System;
    using System.Runtime.InteropServices;

    [Guid("5d5f36d2-0d29-4ac2-9b77-8bd8b58324f9"), ClassInterface(ClassInterfaceType.AutoDual), ComVisible(true)]
    public class DynamicListResponse : ListResponse
    {
        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }
}
