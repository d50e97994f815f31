/*
 * Wraps a thread status value with optional custom text. Only the status can be read and changed
 * through the public property; the custom text is stored once by the constructor and is not
 * exposed.
 */
namespace RalneNix.Models.Messaging
{
    public class ExrThreadStatus
    {
        public ExrThreadStatus(ThreadStatus statusId, string customStatusText = null)
        {
            this._statusId = statusId;
            this._customStatusText = customStatusText;
        }

        private ThreadStatus _statusId;

        public ThreadStatus StatusId
        {
            get
            {
                return this._statusId;
            }
            set
            {
                this._statusId = value;
            }
        }

        private string _statusText;

        private readonly string _customStatusText;
    }
}
