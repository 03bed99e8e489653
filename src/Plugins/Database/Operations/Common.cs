/*
 * A purchase record, kept in a local SQLite file under LocalApplicationData.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using SQLite;

namespace OrganicFollowers.Plugins.Database.Operations
{
    public class Common
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string ProductId { get; set; }
        public string Pk { get; set; }
        public string PurchaseId { get; set; }
        public string PurchaseToken { get; set; }
        public int PurchaseState { get; set; }
        public string UserName { get; set; }
        public string FullName { get; set; }

        /// <summary>
        /// Each call opens a new connection and creates the table when it is missing, so Put and
        /// GetItem also work on a fresh file.
        /// </summary>
        private static async Task<SQLiteAsyncConnection> Connect()
        {
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            Directory.CreateDirectory(folder);
            var connection = new SQLiteAsyncConnection(Path.Combine(folder, "OrganicFollowers.db3"));
            await connection.CreateTableAsync<Common>();
            return connection;
        }

        public async Task Put(Common item)
        {
            // Put always inserts a row with a new auto-incremented Id. A second Put for the same
            // product and Pk adds a second row.
            await (await Connect()).InsertAsync(item);
        }

        /// <summary>
        /// The record of this ProductId for that Pk, else null.
        /// </summary>
        public async Task<Common> GetItem(string pk)
        {
            // The lookup uses the ProductId of the instance it is called on, so callers set
            // ProductId first. With duplicate rows, the first row found is returned.
            var productId = ProductId;
            return await (await Connect()).Table<Common>().FirstOrDefaultAsync(c => c.ProductId == productId && c.Pk == pk);
        }
    }
}
