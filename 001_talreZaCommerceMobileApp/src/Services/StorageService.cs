/*
 * Keeps UniqueUser rows in one SQLite file in the app data folder, behind a single lazily created
 * instance. Its constructor waits for the table to be created, so all four methods can query
 * straight away; they return the connection's tasks without awaiting them.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using SQLite;
using talreZa.Commerce.Mobile.App.Models;
using Xamarin.Essentials;

namespace talreZa.Commerce.Mobile.App.Services
{
    public class StorageService
    {
        private static StorageService _instance;
        private readonly SQLiteAsyncConnection _database;

        private StorageService()
        {
            _database = new SQLiteAsyncConnection(Path.Combine(FileSystem.AppDataDirectory, "talreZa.db3"));
            _database.CreateTableAsync<UniqueUser>().Wait();
        }

        public static StorageService Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new StorageService();
                return _instance;
            }
        }

        public Task<List<UniqueUser>> GetUniqueUsersAsync()
        {
            return _database.Table<UniqueUser>().ToListAsync();
        }

        public Task<UniqueUser> GetUniqueUserAsync(string customerId)
        {
            // Looks up by the CustomerId primary key; sqlite-net gives null when no row matches.
            return _database.FindAsync<UniqueUser>(customerId);
        }

        public Task<int> SaveUniqueUserAsync(UniqueUser user)
        {
            // A row with the same CustomerId is overwritten rather than duplicated.
            return _database.InsertOrReplaceAsync(user);
        }

        public Task<int> DeleteUniqueUserAsync(UniqueUser user)
        {
            return _database.DeleteAsync(user);
        }
    }
}
