/*
 * Stand-in for the InstaSharper client's result, session and model classes: the members that the
 * app calls, filled by InstaApi from the accounts file.
 */
using System.Collections.Generic;

namespace InstaSharper.Classes
{
    public interface IResult<out T>
    {
        bool Succeeded { get; }
        T Value { get; }
        ResultInfo Info { get; }
    }

    public class ResultInfo
    {
        public string Message { get; set; }
    }

    public class Result<T> : IResult<T>
    {
        public bool Succeeded { get; set; }
        public T Value { get; set; }
        public ResultInfo Info { get; set; } = new ResultInfo();
    }

    public class UserSessionData
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    public class PaginationParameters
    {
        // The accounts file is read whole, so the stand-in loads every page whatever is asked.
        public static PaginationParameters Empty => new PaginationParameters();

        public static PaginationParameters MaxPagesToLoad(int maxPagesToLoad) => new PaginationParameters();
    }

    public enum InstaLoginResult
    {
        Success,
        BadPassword,
        InvalidUser,
        TwoFactorRequired,
        ChallengeRequired
    }

    public enum InstaLoginTwoFactorResult
    {
        Success,
        InvalidCode
    }
}

namespace InstaSharper.Classes.ResponseWrappers
{
    public class InstaResetChallenge
    {
    }
}

namespace InstaSharper.Classes.Models
{
    public class InstaUserShort
    {
        public long Pk { get; set; }
        public string UserName { get; set; }
        public string FullName { get; set; }
        public string ProfilePicture { get; set; }
    }

    public class InstaUserShortList : List<InstaUserShort>
    {
    }

    public class InstaUser : InstaUserShort
    {
        public InstaFriendshipStatus FriendshipStatus { get; set; }
    }

    public class InstaFriendshipStatus
    {
        public bool Following { get; set; }
        public bool FollowedBy { get; set; }
    }

    public class InstaUserInfo
    {
        public long Pk { get; set; }
        public string Username { get; set; }
        public string FullName { get; set; }
        public string ProfilePicUrl { get; set; }
        public long MediaCount { get; set; }
        public long FollowerCount { get; set; }
        public long FollowingCount { get; set; }
    }

    /// <summary>
    /// Carries only an id and its owner in this stub, unlike InstaSharper's InstaMedia, which also
    /// holds captions, counts and images.
    /// </summary>
    public class InstaMedia
    {
        public string InstaIdentifier { get; set; }
        public InstaUserShort User { get; set; }
    }

    public class InstaTagFeed
    {
        public List<InstaMedia> Medias { get; set; } = new List<InstaMedia>();
    }
}
