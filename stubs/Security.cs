// Stand-in for pelnovel's licence check (its licence server cannot be had here): it always refuses.
using Tekla.Structures.Model.Operations;

namespace pelnovel
{
    public class Security
    {
        private static readonly Security instance = new Security();

        public static Security GetInstance()
        {
            return instance;
        }

        public string SecretProgramNameString { get; set; }

        public string SecretVersionNumberString { get; set; }

        public bool ObtainPermission(bool showMessage)
        {
            Operation.DisplayPrompt("No licence for " + SecretProgramNameString + " " + SecretVersionNumberString + ": the licence server cannot be reached.");
            return false;
        }
    }
}
