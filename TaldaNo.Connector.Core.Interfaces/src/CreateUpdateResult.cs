/*
 * Outcome of one directory create or update: object state, job text and the affected
 * DirectoryEntry.
 */
using System.DirectoryServices;

namespace TaldaNo.Connector.Core.Interfaces
{
    public class CreateUpdateResult
    {
        private string _JobResult = "";

        public CreateUpdateResult()
        {
            ObjectState = ObjectStates.NoAction;
        }

        public ObjectStates ObjectState { get; set; }
        public string JobResult
        {
            get
            {
                return _JobResult;
            }
            set
            {
                // Each set replaces the text and appends a newline, so "done" reads back as "done"
                // followed by Environment.NewLine.
                _JobResult = value + System.Environment.NewLine;
            }
        }
        public DirectoryEntry DirectoryEntry { get; set; }
    }
}
