/*
 * Options object with one integer day count, carried as CreateUpdateADObjectRequest.Options.
 */
namespace TaldaNo.Connector.Core.Interfaces
{
    public class ADProvOptions
    {
        public int DeleteDaysAfterDeprovioning { get; set; }
    }
}
