using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using OrganicFollowers.Plugins;
using Xamarin.Forms;
using Xunit;

// The tests share the app's static state (Application.Current, App.InstaApi): one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the app on the phone stand-in, with its own copy of the sample accounts file and its
    /// own LocalApplicationData, and no delay between two accounts or posts.
    /// </summary>
    public abstract class AppTest
    {
        protected readonly string Accounts;
        protected readonly Phone.Phone Phone;

        protected AppTest()
        {
            var folder = Directory.CreateTempSubdirectory("organicfollowers").FullName;
            Accounts = Path.Combine(folder, "instagram.json");
            File.Copy("instagram.json", Accounts);
            Environment.SetEnvironmentVariable("INSTAGRAM_DATA", Accounts);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
            Phone = new Phone.Phone();
            AppSettings.FollowDelay = AppSettings.LikeDelay = AppSettings.UnFollowDelay = 0;
        }

        protected string Do(params string[] commands) => commands.Select(Phone.Do).ToList().Last();

        // Lets the app work until the busy overlay is off, ten seconds at most.
        protected void Finish()
        {
            for (var i = 0; i < 100 && Phone.Screen().Contains("(busy)"); i++)
                Phone.Do("wait 0.1");
        }

        protected string SignIn(string user) => Do($"type User name {user}", $"type Password {user}-pass", "tap Login");

        protected JsonNode Account(string user) =>
            JsonNode.Parse(File.ReadAllText(Accounts)).AsArray().First(a => (string)a["username"] == user);

        protected long[] Following(string user) => Account(user)["following"].AsArray().Select(pk => (long)pk).ToArray();

        // The page model of the tab on screen.
        protected T Model<T>() => (T)((TabbedPage)Phone.App.MainPage).CurrentPage.BindingContext;
    }
}
