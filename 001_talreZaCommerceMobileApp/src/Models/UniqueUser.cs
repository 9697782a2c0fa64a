/*
 * One SQLite row per customer in the table StorageService creates: profile, device details, points
 * and a login flag, keyed by CustomerId so a second save with that id replaces the row.
 */
using SQLite;

namespace talreZa.Commerce.Mobile.App.Models
{
    public class UniqueUser
    {
        [PrimaryKey]
        public string CustomerId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public string PINNumber { get; set; }
        public string DeviceId { get; set; }
        public string DeviceModel { get; set; }
        public string Platform { get; set; }
        public decimal CurrentPoints { get; set; }
        public bool IsLogin { get; set; }
    }
}
