/*
 * Holds a success flag and a message. Both properties are marked DataMember, so they are included
 * when the class is serialized through the data-contract serializer.
 */
using System.Runtime.Serialization;

namespace Welbetor.LS.PFAnalysis.Model
{
    [DataContract]
    public class SendArgsResult
    {
        private bool result;
        private string message;

        [DataMember]
        public bool Result
        {
            get
            {
                return result;
            }
            set
            {
                result = value;
            }
        }

        [DataMember]
        public string Message
        {
            get
            {
                return message;
            }
            set
            {
                message = value;
            }
        }
    }
}
