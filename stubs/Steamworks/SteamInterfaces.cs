// Stand-in for Steamworks.NET: the SteamUser, SteamFriends, SteamMatchmaking, SteamUserStats and SteamUtils
// calls the game makes. They act on the in-memory Steam state in SteamStandIn and, like the real wrapper,
// throw InvalidOperationException while SteamAPI is not initialised.
using System;

namespace Steamworks
{
    public static class SteamUser
    {
        public static CSteamID GetSteamID()
        {
            SteamStandIn.RequireClient();
            return new CSteamID(SteamStandIn.LocalSteamId);
        }
    }

    public static class SteamFriends
    {
        // Steam's limits on rich presence keys and values.
        private const int MaxRichPresenceKeys = 30;
        private const int MaxRichPresenceKeyLength = 64;
        private const int MaxRichPresenceValueLength = 256;

        public static string GetPersonaName()
        {
            SteamStandIn.RequireClient();
            return SteamStandIn.PersonaName;
        }

        // An empty or null value removes the key.
        public static bool SetRichPresence(string pchKey, string pchValue)
        {
            SteamStandIn.RequireClient();
            if (string.IsNullOrEmpty(pchKey) || pchKey.Length > MaxRichPresenceKeyLength)
            {
                return false;
            }
            if (string.IsNullOrEmpty(pchValue))
            {
                SteamStandIn.richPresence.Remove(pchKey);
                return true;
            }
            if (pchValue.Length > MaxRichPresenceValueLength)
            {
                return false;
            }
            if (!SteamStandIn.richPresence.ContainsKey(pchKey) && SteamStandIn.richPresence.Count >= MaxRichPresenceKeys)
            {
                return false;
            }
            SteamStandIn.richPresence[pchKey] = pchValue;
            return true;
        }

        public static void SetPlayedWith(CSteamID steamIDUserPlayedWith)
        {
            SteamStandIn.RequireClient();
            SteamStandIn.playedWith.Add(steamIDUserPlayedWith.m_SteamID);
        }

        // Image handle of the user's 64x64 avatar (0 when there is none).
        public static int GetMediumFriendAvatar(CSteamID steamIDFriend)
        {
            SteamStandIn.RequireClient();
            return SteamStandIn.AvatarImage(steamIDFriend.m_SteamID, 64);
        }

        public static void ActivateGameOverlayInviteDialog(CSteamID steamIDLobby)
        {
            SteamStandIn.RequireClient();
            SteamStandIn.RecordOverlay("InviteDialog", steamIDLobby.ToString());
        }

        public static void ActivateGameOverlayToStore(AppId_t nAppID, EOverlayToStoreFlag eFlag)
        {
            SteamStandIn.RequireClient();
            SteamStandIn.RecordOverlay("Store", nAppID.ToString());
        }

        public static void ActivateGameOverlayToWebPage(string pchURL)
        {
            SteamStandIn.RequireClient();
            SteamStandIn.RecordOverlay("WebPage", pchURL);
        }
    }

    public static class SteamMatchmaking
    {
        // Enter responses (m_EChatRoomEnterResponse).
        private const uint EnterSuccess = 1;
        private const uint EnterDoesntExist = 2;
        private const uint EnterFull = 4;
        private const uint EnterError = 5;

        // Creates the lobby with this user as owner and only member; LobbyCreated_t comes back as the
        // call's result and LobbyEnter_t is posted, both on a later frame.
        public static SteamAPICall_t CreateLobby(ELobbyType eLobbyType, int cMaxMembers)
        {
            SteamStandIn.RequireClient();
            if (cMaxMembers < 1 || SteamStandIn.failNextLobbyCreate)
            {
                SteamStandIn.failNextLobbyCreate = false;
                return SteamStandIn.StartCall(new LobbyCreated_t { m_eResult = EResult.k_EResultFail });
            }
            var lobby = SteamStandIn.AddLobby(SteamStandIn.LocalSteamId, eLobbyType, cMaxMembers);
            var created = new LobbyCreated_t { m_eResult = EResult.k_EResultOK, m_ulSteamIDLobby = lobby.Id };
            var call = SteamStandIn.StartCall(created);
            Callback<LobbyEnter_t>.Post(new LobbyEnter_t { m_ulSteamIDLobby = lobby.Id, m_EChatRoomEnterResponse = EnterSuccess });
            return call;
        }

        // Joins now if the lobby exists and has room; LobbyEnter_t (result and callback) follows on a later frame.
        public static SteamAPICall_t JoinLobby(CSteamID steamIDLobby)
        {
            SteamStandIn.RequireClient();
            ulong me = SteamStandIn.LocalSteamId;
            var lobby = SteamStandIn.FindLobby(steamIDLobby.m_SteamID);
            uint response;
            if (SteamStandIn.failNextLobbyJoin)
            {
                SteamStandIn.failNextLobbyJoin = false;
                response = EnterError;
            }
            else if (lobby == null)
            {
                response = EnterDoesntExist;
            }
            else if (lobby.members.Contains(me))
            {
                response = EnterSuccess;
            }
            else if (lobby.members.Count >= lobby.MaxMembers)
            {
                response = EnterFull;
            }
            else
            {
                lobby.members.Add(me);
                response = EnterSuccess;
            }
            var enter = new LobbyEnter_t { m_ulSteamIDLobby = steamIDLobby.m_SteamID, m_EChatRoomEnterResponse = response };
            Callback<LobbyEnter_t>.Post(enter);
            return SteamStandIn.StartCall(enter);
        }

        public static void LeaveLobby(CSteamID steamIDLobby)
        {
            SteamStandIn.RequireClient();
            SteamStandIn.RemoveMember(steamIDLobby.m_SteamID, SteamStandIn.LocalSteamId);
        }

        // The owner is only known to members; anyone else gets the nil id (0).
        public static CSteamID GetLobbyOwner(CSteamID steamIDLobby)
        {
            SteamStandIn.RequireClient();
            var lobby = SteamStandIn.FindLobby(steamIDLobby.m_SteamID);
            if (lobby == null || !lobby.members.Contains(SteamStandIn.LocalSteamId))
            {
                return new CSteamID(0);
            }
            return new CSteamID(lobby.Owner);
        }
    }

    public static class SteamUserStats
    {
        // The app's achievement list is not known here: any non-empty name counts as an achievement.
        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            SteamStandIn.RequireClient();
            pbAchieved = false;
            if (string.IsNullOrEmpty(pchName))
            {
                return false;
            }
            pbAchieved = SteamStandIn.achieved.Contains(pchName);
            return true;
        }

        // Changes local state only; StoreStats sends it.
        public static bool SetAchievement(string pchName)
        {
            SteamStandIn.RequireClient();
            if (string.IsNullOrEmpty(pchName))
            {
                return false;
            }
            SteamStandIn.achieved.Add(pchName);
            return true;
        }

        public static bool StoreStats()
        {
            SteamStandIn.RequireClient();
            SteamStandIn.StoreStats();
            return true;
        }
    }

    public static class SteamUtils
    {
        public static bool GetImageSize(int iImage, out uint pnWidth, out uint pnHeight)
        {
            SteamStandIn.RequireClient();
            pnWidth = 0;
            pnHeight = 0;
            SteamStandIn.Image image;
            if (!SteamStandIn.images.TryGetValue(iImage, out image))
            {
                return false;
            }
            pnWidth = (uint)image.Width;
            pnHeight = (uint)image.Height;
            return true;
        }

        // Copies the image's RGBA bytes; false when the handle is unknown or the buffer too small.
        public static bool GetImageRGBA(int iImage, byte[] pubDest, int nDestBufferSize)
        {
            SteamStandIn.RequireClient();
            SteamStandIn.Image image;
            if (!SteamStandIn.images.TryGetValue(iImage, out image) || pubDest == null)
            {
                return false;
            }
            int size = image.Rgba.Length;
            if (nDestBufferSize < size || pubDest.Length < size)
            {
                return false;
            }
            Array.Copy(image.Rgba, pubDest, size);
            return true;
        }
    }
}
