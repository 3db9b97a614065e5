/*
 * Shape of the login reply that JsonConvert fills from the response body.
 */
namespace FentaRel
{
    public class JsonResults
    {
        public bool Success
        {
            get;
            set;
        }

        public string Error
        {
            get;
            set;
        }
    }
}
