/*
 * Stand-in for the InstaSharper client and the Instagram service behind it. In place of the
 * service it works on an accounts file: the JSON file that the environment variable
 * INSTAGRAM_DATA names (default instagram.json in the current folder), read at each call and
 * written back after each change. Every call but the sign-in ones needs a signed-in session.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using InstaSharper.Classes;
using InstaSharper.Classes.Models;
using InstaSharper.Classes.ResponseWrappers;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace InstaSharper.API
{
    public interface IInstaApi
    {
        bool IsUserAuthenticated { get; }
        Task<IResult<InstaLoginResult>> LoginAsync();
        Task<IResult<InstaLoginTwoFactorResult>> TwoFactorLoginAsync(string verificationCode);
        Task<IResult<InstaResetChallenge>> SendVerifyCode(string verifyCode);
        Task<IResult<bool>> LogoutAsync();
        Stream GetStateDataAsStream();
        void LoadStateDataFromStream(Stream stream);
        Task<IResult<InstaUserInfo>> GetUserInfoByUsernameAsync(string username);
        Task<IResult<InstaUser>> GetUserAsync(string username);
        Task<IResult<InstaUserShortList>> GetUserFollowingAsync(string username, PaginationParameters paginationParameters, string searchQuery);
        Task<IResult<InstaUserShortList>> GetUserFollowersAsync(string username, PaginationParameters paginationParameters);
        Task<IResult<InstaFriendshipStatus>> FollowUserAsync(long userId);
        Task<IResult<InstaFriendshipStatus>> UnFollowUserAsync(long userId);
        Task<IResult<InstaTagFeed>> GetTagFeedAsync(string tag, PaginationParameters paginationParameters);
        Task<IResult<bool>> LikeMediaAsync(string mediaId);
    }

    public class InstaApi : IInstaApi
    {
        class Account
        {
            public long Pk { get; set; }
            public string Username { get; set; }
            public string Password { get; set; }
            public string FullName { get; set; }
            public string ProfilePicUrl { get; set; }
            public string TwoFactorCode { get; set; }
            public string ChallengeCode { get; set; }
            public List<long> Following { get; set; } = new List<long>();
            public List<Media> Media { get; set; } = new List<Media>();
        }

        class Media
        {
            public string Id { get; set; }
            public List<string> Tags { get; set; } = new List<string>();
            public List<long> Likes { get; set; } = new List<long>();
        }

        class State
        {
            public string UserName { get; set; }
            public bool IsAuthenticated { get; set; }
        }

        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            Formatting = Formatting.Indented,
        };

        readonly UserSessionData _user;
        string _waitingForCode;
        State _state = new State();

        public InstaApi(UserSessionData user)
        {
            _user = user;
            _state.UserName = user.UserName;
        }

        public bool IsUserAuthenticated => _state.IsAuthenticated;

        static string DataPath => Environment.GetEnvironmentVariable("INSTAGRAM_DATA") ?? "instagram.json";

        static List<Account> Load() => JsonConvert.DeserializeObject<List<Account>>(File.ReadAllText(DataPath), Settings);

        static void Save(List<Account> accounts) => File.WriteAllText(DataPath, JsonConvert.SerializeObject(accounts, Settings));

        static Task<IResult<T>> Succeed<T>(T value) =>
            Task.FromResult<IResult<T>>(new Result<T> { Succeeded = true, Value = value });

        static Task<IResult<T>> Fail<T>(string message, T value = default(T)) =>
            Task.FromResult<IResult<T>>(new Result<T> { Value = value, Info = new ResultInfo { Message = message } });

        static InstaUserShort Short(Account account) => new InstaUserShort
        {
            Pk = account.Pk,
            UserName = account.Username,
            FullName = account.FullName,
            ProfilePicture = account.ProfilePicUrl,
        };

        static InstaUserShortList ShortList(IEnumerable<Account> accounts)
        {
            var list = new InstaUserShortList();
            list.AddRange(accounts.Select(Short));
            return list;
        }

        // Runs a call that needs a signed-in session, on the accounts file and the signed-in account.
        Task<IResult<T>> AsSignedIn<T>(Func<List<Account>, Account, Task<IResult<T>>> call)
        {
            if (!IsUserAuthenticated)
                return Fail<T>("Not signed in");
            var accounts = Load();
            var me = accounts.FirstOrDefault(a => a.Username == _state.UserName);
            return me == null ? Fail<T>($"No account named {_state.UserName}") : call(accounts, me);
        }

        // Runs a call on the account with that user name, failing when there is none.
        Task<IResult<T>> OnAccount<T>(string username, Func<List<Account>, Account, Account, Task<IResult<T>>> call) =>
            AsSignedIn((accounts, me) =>
            {
                var account = accounts.FirstOrDefault(a => a.Username == username);
                return account == null ? Fail<T>($"No account named {username}") : call(accounts, me, account);
            });

        public Task<IResult<InstaLoginResult>> LoginAsync()
        {
            var account = Load().FirstOrDefault(a => a.Username == _user.UserName);
            if (account == null)
                return Fail($"No account named {_user.UserName}", InstaLoginResult.InvalidUser);
            if (account.Password != _user.Password)
                return Fail("The password is wrong", InstaLoginResult.BadPassword);
            _waitingForCode = null;
            if (!string.IsNullOrEmpty(account.TwoFactorCode) || !string.IsNullOrEmpty(account.ChallengeCode))
            {
                _waitingForCode = account.Username;
                return Fail("A code is needed", string.IsNullOrEmpty(account.TwoFactorCode)
                    ? InstaLoginResult.ChallengeRequired : InstaLoginResult.TwoFactorRequired);
            }
            _state.IsAuthenticated = true;
            return Succeed(InstaLoginResult.Success);
        }

        // Signs in the account that waits for a code when the code matches the one it holds.
        bool SignInWithCode(string code, Func<Account, string> accountCode)
        {
            var account = Load().FirstOrDefault(a => a.Username == _waitingForCode);
            if (account == null || string.IsNullOrEmpty(accountCode(account)) || accountCode(account) != code)
                return false;
            _waitingForCode = null;
            _state.IsAuthenticated = true;
            return true;
        }

        public Task<IResult<InstaLoginTwoFactorResult>> TwoFactorLoginAsync(string verificationCode) =>
            SignInWithCode(verificationCode, a => a.TwoFactorCode)
                ? Succeed(InstaLoginTwoFactorResult.Success)
                : Fail("The code is wrong", InstaLoginTwoFactorResult.InvalidCode);

        public Task<IResult<InstaResetChallenge>> SendVerifyCode(string verifyCode) =>
            SignInWithCode(verifyCode, a => a.ChallengeCode)
                ? Succeed(new InstaResetChallenge())
                : Fail<InstaResetChallenge>("The code is wrong");

        /// <summary>
        /// Only the flag is cleared in this stub; InstaSharper's LogoutAsync also sends a logout
        /// request to Instagram.
        /// </summary>
        public Task<IResult<bool>> LogoutAsync()
        {
            _state.IsAuthenticated = false;
            return Succeed(true);
        }

        /// <summary>
        /// The state here is just the user name and the signed-in flag as JSON. InstaSharper's
        /// state data also carries device, session and cookie data.
        /// </summary>
        public Stream GetStateDataAsStream() =>
            new MemoryStream(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(_state, Settings)));

        public void LoadStateDataFromStream(Stream stream)
        {
            using (var reader = new StreamReader(stream))
                _state = JsonConvert.DeserializeObject<State>(reader.ReadToEnd(), Settings);
        }

        public Task<IResult<InstaUserInfo>> GetUserInfoByUsernameAsync(string username) =>
            OnAccount(username, (accounts, me, account) => Succeed(new InstaUserInfo
            {
                Pk = account.Pk,
                Username = account.Username,
                FullName = account.FullName,
                ProfilePicUrl = account.ProfilePicUrl,
                MediaCount = account.Media.Count,
                FollowerCount = accounts.Count(a => a.Following.Contains(account.Pk)),
                FollowingCount = account.Following.Count,
            }));

        public Task<IResult<InstaUser>> GetUserAsync(string username) =>
            OnAccount(username, (accounts, me, account) => Succeed(new InstaUser
            {
                Pk = account.Pk,
                UserName = account.Username,
                FullName = account.FullName,
                ProfilePicture = account.ProfilePicUrl,
                FriendshipStatus = new InstaFriendshipStatus
                {
                    Following = me.Following.Contains(account.Pk),
                    FollowedBy = account.Following.Contains(me.Pk),
                },
            }));

        public Task<IResult<InstaUserShortList>> GetUserFollowingAsync(string username, PaginationParameters paginationParameters, string searchQuery) =>
            OnAccount(username, (accounts, me, account) => Succeed(ShortList(accounts.Where(a =>
                account.Following.Contains(a.Pk) && (string.IsNullOrEmpty(searchQuery) || a.Username.Contains(searchQuery))))));

        public Task<IResult<InstaUserShortList>> GetUserFollowersAsync(string username, PaginationParameters paginationParameters) =>
            OnAccount(username, (accounts, me, account) => Succeed(ShortList(accounts.Where(a => a.Following.Contains(account.Pk)))));

        // Adds the account to, or takes it from, the signed-in account's following, and saves the file.
        Task<IResult<InstaFriendshipStatus>> SetFollowing(long userId, bool follow) =>
            AsSignedIn((accounts, me) =>
            {
                var account = accounts.FirstOrDefault(a => a.Pk == userId);
                if (account == null || account == me)
                    return Fail<InstaFriendshipStatus>(account == null ? $"No account with pk {userId}" : "An account can't follow itself");
                if (!follow)
                    me.Following.Remove(userId);
                else if (!me.Following.Contains(userId))
                    me.Following.Add(userId);
                Save(accounts);
                return Succeed(new InstaFriendshipStatus { Following = follow, FollowedBy = account.Following.Contains(me.Pk) });
            });

        public Task<IResult<InstaFriendshipStatus>> FollowUserAsync(long userId) => SetFollowing(userId, true);

        public Task<IResult<InstaFriendshipStatus>> UnFollowUserAsync(long userId) => SetFollowing(userId, false);

        public Task<IResult<InstaTagFeed>> GetTagFeedAsync(string tag, PaginationParameters paginationParameters) =>
            AsSignedIn((accounts, me) =>
            {
                var feed = new InstaTagFeed();
                foreach (var account in accounts)
                    feed.Medias.AddRange(account.Media.Where(m => m.Tags.Contains(tag))
                        .Select(m => new InstaMedia { InstaIdentifier = m.Id, User = Short(account) }));
                return Succeed(feed);
            });

        public Task<IResult<bool>> LikeMediaAsync(string mediaId) =>
            AsSignedIn((accounts, me) =>
            {
                var media = accounts.SelectMany(a => a.Media).FirstOrDefault(m => m.Id == mediaId);
                if (media == null)
                    return Fail<bool>($"No media with id {mediaId}");
                if (!media.Likes.Contains(me.Pk))
                    media.Likes.Add(me.Pk);
                Save(accounts);
                return Succeed(true);
            });
    }
}

namespace InstaSharper.API.Builder
{
    public class InstaApiBuilder
    {
        UserSessionData _user;

        public static InstaApiBuilder CreateBuilder() => new InstaApiBuilder();

        public InstaApiBuilder SetUser(UserSessionData user)
        {
            _user = user;
            return this;
        }

        public IInstaApi Build() => new InstaApi(_user);
    }
}
