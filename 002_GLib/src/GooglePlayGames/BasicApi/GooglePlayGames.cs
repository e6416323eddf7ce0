using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Events;
using GooglePlayGames.BasicApi.Multiplayer;
using GooglePlayGames.BasicApi.Nearby;
using GooglePlayGames.BasicApi.Quests;
using GooglePlayGames.BasicApi.SavedGame;

namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// The data source when fetching data.
    /// </summary>
    public enum DataSource
    {
        /// <summary>
        /// Read from the cache if available, otherwise read from the network.
        /// </summary>
        ReadCacheOrNetwork,
        /// <summary>
        /// Only read from the network.
        /// </summary>
        ReadNetworkOnly
    }
}

namespace GooglePlayGames.BasicApi.Events
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Visibility of an event.
    /// </summary>
    public enum EventVisibility
    {
        /// <summary>
        /// There is no zero member, so default(EventVisibility) is not a named value.
        /// </summary>
        Hidden = 1,
        Revealed = 2
    }

    /// <summary>
    /// Client for fetching and incrementing events.
    /// </summary>
    public interface IEventsClient
    {
        /// <summary>
        /// Results come back through the callback with a status, not as a return value.
        /// </summary>
        void FetchAllEvents(DataSource source, Action<ResponseStatus, List<IEvent>> callback);

        void FetchEvent(DataSource source, string eventId, Action<ResponseStatus, IEvent> callback);

        /// <summary>
        /// uint keeps the step count from being negative.
        /// </summary>
        void IncrementEvent(string eventId, uint stepsToIncrement);
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Conflict callback fires when attempting to open an existing snapshot,
    /// and a conflict is detected.  Call
    /// {link IConflictResolver.ChooseMetadata} to resolve.
    /// </summary>
    public delegate void ConflictCallback(IConflictResolver resolver,
        ISavedGameMetadata original, byte[] originalData,
        ISavedGameMetadata unmerged, byte[] unmergedData);

    /// <summary>
    /// Strategy used to resolve a conflict between saved games.
    /// </summary>
    public enum ConflictResolutionStrategy
    {
        /// <summary>
        /// UseLongestPlaytime is 0, so it is the default value of this enum.
        /// </summary>
        UseLongestPlaytime = 0,
        UseOriginal = 1,
        UseUnmerged = 2
    }

    /// <summary>
    /// Resolves a conflict by choosing one of the saved games.
    /// </summary>
    public interface IConflictResolver
    {
        /// <summary>
        /// Pass either the original or the unmerged metadata handed to ConflictCallback.
        /// </summary>
        void ChooseMetadata(ISavedGameMetadata chosenMetadata);
    }

    /// <summary>
    /// The metadata held in the cloud about a saved game.
    /// </summary>
    public interface ISavedGameMetadata
    {
        bool IsOpen { get; }

        string Filename { get; }

        string Description { get; }

        string CoverImageURL { get; }

        TimeSpan TotalTimePlayed { get; }

        DateTime LastModifiedTimestamp { get; }
    }

    /// <summary>
    /// Status of a saved game request.
    /// </summary>
    public enum SavedGameRequestStatus
    {
        /// <summary>
        /// Success is the only positive value; every error is negative.
        /// </summary>
        Success = 1,
        TimeoutError = -1,
        InternalError = -2,
        AuthenticationError = -3,
        BadInputError = -4
    }

    /// <summary>
    /// Status of the saved game selection UI.
    /// </summary>
    public enum SelectUIStatus
    {
        /// <summary>
        /// Both positive values are non-errors, a selection or a user close. Only the negative
        /// values are failures.
        /// </summary>
        SavedGameSelected = 1,
        UserClosedUI = 2,
        InternalError = -1,
        TimeoutError = -2,
        AuthenticationError = -3,
        BadInputError = -4
    }
}
namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Invitation received delegate.
    /// </summary>
    public delegate void InvitationReceivedDelegate(Invitation invitation, bool shouldAutoAccept);
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    using System.Collections.Generic;

    /// <summary>
    /// Occurs when an updated TurnBasedMatch is received.  This could be due
    /// to a remote player taking their turn, or if the game is automatched and
    /// the TurnBasedMatch becomes active.
    /// </summary>
    ///
    /// <param name="match">The match that is associated with the event.</param>
    /// <param name="shouldAutoLaunch">If set to <c>true</c>, the
    /// client should display UI and launch the match.  This happens if,
    /// for example, the match became active because it was automatched.</param>
    public delegate void MatchDelegate(TurnBasedMatch match,
        bool shouldAutoLaunch);
}

namespace GooglePlayGames.BasicApi.Nearby
{
    /// <summary>
    /// Listener for discovered and lost endpoints.
    /// </summary>
    public interface IDiscoveryListener
    {
        /// <summary>
        /// Found endpoints come with their full details, while lost ones give only their ID.
        /// </summary>
        void OnEndpointFound(EndpointDetails discoveredEndpoint);

        void OnEndpointLost(string lostEndpointId);
    }

    /// <summary>
    /// Listener for messages and disconnections of remote endpoints.
    /// </summary>
    public interface IMessageListener
    {
        /// <summary>
        /// isReliableMessage tells which delivery mode carried the data.
        /// </summary>
        void OnMessageReceived(string remoteEndpointId, byte[] data, bool isReliableMessage);

        void OnRemoteEndpointDisconnected(string remoteEndpointId);
    }

    /// <summary>
    /// Initialization status for the Nearby Connections API.
    /// </summary>
    public enum InitializationStatus
    {
        /// <summary>
        /// Success is 0 here but 1 in the saved-game enums, so compare by name, not by number,
        /// across enums.
        /// </summary>
        Success = 0,
        VersionUpdateRequired = 1,
        InternalError = 2
    }
}

namespace GooglePlayGames.Native
{
    using System;
    using System.Collections.Generic;
    using GooglePlayGames.BasicApi;
    using GooglePlayGames.BasicApi.Events;
    using GooglePlayGames.BasicApi.Multiplayer;
    using GooglePlayGames.BasicApi.SavedGame;

    /// <summary>
    /// Loads and updates the app state held in a slot.
    /// </summary>
    internal interface AppStateClient
    {
        /// <summary>
        /// The slot number picks which stored state is read or replaced; results arrive through the
        /// listener.
        /// </summary>
        void LoadState(int slot, OnStateLoadedListener listener);

        void UpdateState(int slot, byte[] data, OnStateLoadedListener listener);
    }
}

namespace GooglePlayGames.BasicApi.Quests
{
    /// <summary>
    /// State of a quest milestone.
    /// </summary>
    public enum MilestoneState
    {
        /// <summary>
        /// Values 1 to 4 follow the milestone lifecycle. There is no zero, so
        /// default(MilestoneState) is unnamed.
        /// </summary>
        NotStarted = 1,
        NotCompleted = 2,
        CompletedNotClaimed = 3,
        Claimed = 4
    }

    /// <summary>
    /// Result of accepting a quest.
    /// </summary>
    public enum QuestAcceptStatus
    {
        /// <summary>
        /// Success is 0, so default(QuestAcceptStatus) reads as Success.
        /// </summary>
        Success = 0,
        BadInput = 1,
        InternalError = 2,
        NotAuthorized = 3,
        Timeout = 4,
        QuestNoLongerAvailable = 5,
        QuestNotStarted = 6
    }

    /// <summary>
    /// Result of claiming a quest milestone.
    /// </summary>
    public enum QuestClaimMilestoneStatus
    {
        /// <summary>
        /// Success is 0 here too. MilestoneAlreadyClaimed is a separate value from a failed claim.
        /// </summary>
        Success = 0,
        BadInput = 1,
        InternalError = 2,
        NotAuthorized = 3,
        Timeout = 4,
        MilestoneAlreadyClaimed = 5,
        MilestoneClaimFailed = 6
    }

    /// <summary>
    /// State of a quest.
    /// </summary>
    public enum QuestState
    {
        /// <summary>
        /// Values run 1 to 6 with no zero member.
        /// </summary>
        Upcoming = 1,
        Open = 2,
        Accepted = 3,
        Completed = 4,
        Expired = 5,
        Failed = 6
    }
}

namespace GooglePlayGames
{

    using System;
    using System.Collections.Generic;
    using GooglePlayGames.BasicApi;

    /// <summary>
    /// Reports progress on an achievement.
    /// </summary>
    internal delegate void ReportProgress(string id, double progress, Action<bool> callback);
}
