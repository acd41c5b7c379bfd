/*
 * Exercises the game's services through the test engine: notification controllers and event
 * notifications, the settings window, the privacy-policy boot, the cheats panel, the network
 * client against a server in the same process, the billing verificator against a loopback TCP
 * listener, and the spreadsheet export converters. Most tests start a game with Play.Start, drive
 * it with Engine.Frame and Engine.RunUntil, then check module state, often again after
 * Play.Restart to prove it was saved. Child and Shown find UI by hierarchy paths and child names,
 * so renaming a prefab's children breaks these lookups.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using Core;
using Core.PrivacyPolicy.UI;
using static Core.Settings.SettingsController;
using DarkTonic.MasterAudio;
using ExportLib;
using ExportLib.ConversionHandlers;
using ExportLib.Validators;
using GALMEZA.Billing.Verification;
using LiteNetLib;
using LiteNetLib.Utils;
using Networking;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using UI;
using UI.PlayerControls;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class ServicesTests : GameTest
    {
        /// <summary>
        /// Finds a descendant by transform path and takes its component; a wrong path makes Find
        /// yield null and the GetComponent call throw, so a renamed child fails as an exception
        /// rather than an assertion.
        /// </summary>
        private static T Child<T>(Component parent, string name) where T : Component
        {
            return parent.transform.Find(name).GetComponent<T>();
        }

        /// <summary>
        /// Returns the view under the controller's Root that is showing, active in the hierarchy
        /// and labelled with exactly this text, or null. The true flag lets GetComponentsInChildren
        /// see inactive views too; the activeInHierarchy test then drops them.
        /// </summary>
        private static NotificationView Shown(string controller, string text)
        {
            return NotificationsManager.Instance.transform.Find("Controllers/" + controller + "/Root").GetComponentsInChildren<NotificationView>(true)
                .FirstOrDefault(v => v.IsShowing && v.gameObject.activeInHierarchy && Child<Text>(v, "_label").text == text);
        }

        [Fact]
        public void NotificationsShowOneAtATimeByTheirControllersAndThePauseSchedulesEventNotifications()
        {
            var game = Play.Start();
            // Clearing drops whatever the start-up queued, so only the three notifications below
            // compete for the screen.
            Notifications.Queue.Clear();
            // One notification per controller, queued big, small, default; the asserts below
            // require them to appear one at a time in that order.
            Notifications.Add(new NotifSettings("big", null, NotifType.Big));
            HUDView.Notify("small");
            Notifications.Add(new NotifSettings("default", null, NotifType.Default));

            Assert.True(Engine.RunUntil(() => Shown("Big", "big") != null, 100));
            // Thirty more frames let the show animation end, so the label and background are
            // checked at full opacity.
            for (var i = 0; i < 30; i++) Engine.Frame();
            var big = Shown("Big", "big");
            Assert.Equal(1f, Child<Text>(big, "_label").color.a);
            Assert.Equal(1f, Child<Image>(big, "_bgImage").color.a);
            // The small one is queued but must wait while the big one is on screen.
            Assert.Null(Shown("Small", "small"));
            Assert.True(Engine.RunUntil(() => Shown("Small", "small") != null, 200));
            Assert.Null(Shown("Big", "big"));
            Assert.True(Engine.RunUntil(() => Shown("Default", "default") != null, 200));

            // Energy spent, the player has never been home: no reminder in the first hour, one after it.
            game.SharedLogic.Get<EnergyModule>().SpendEnergy(10);
            // Pausing is what schedules event notifications; right after spending energy, with the
            // session under an hour old, no recovery reminder is sent.
            Engine.Pause(true);
            Assert.False(EventNotifications.Get(EventNotificationType.EnergyRecovery).IsSended);
            Engine.Pause(false);
            var time = Play.Field<object>(game.SharedLogic.Get<TimeModule>(), "State");
            // Moving the stored start time back 3601 s (3,601,000 ms) makes the session look more
            // than an hour old, so the next pause must send the reminder.
            Play.Set(time, "StartTime", Play.Field<long>(time, "StartTime") - 3601 * 1000L);
            Engine.Pause(true);
            // Exceptions logged by the game during the pause fail the test with their text joined
            // as the message.
            Assert.True(Exceptions.Count == 0, string.Join("\n----\n", Exceptions));
            var sent = EventNotifications.Get(EventNotificationType.EnergyRecovery);
            Assert.True(sent.IsSended);
            // The ten-second range leaves room for the time that passes between scheduling the
            // reminder and reading it.
            Assert.InRange(sent.GetSecondsRemaining(), 2990, 3000);
            Engine.Pause(false);
            // Resuming cancels the scheduled reminder.
            Assert.False(EventNotifications.Get(EventNotificationType.EnergyRecovery).IsSended);
        }

        [Fact]
        public void APopUpWaitsForAnOpenWindowAndAnEventNotificationForItsCoolDown()
        {
            Play.Start();
            Notifications.Queue.Clear();
            var ui = SimpleUI.SimpleUI.Instance;
            // With the settings window open, the small pop-up stays queued for all 60 frames.
            ui.Show<SettingsUI>();
            HUDView.Notify("later");
            for (var i = 0; i < 60; i++) Engine.Frame();
            Assert.Null(Shown("Small", "later"));
            ui.Hide<SettingsUI>();
            Assert.True(Engine.RunUntil(() => Shown("Small", "later") != null, 60));

            var controller = NotifyController.Instance;
            var food = EventNotificationType.FoodChest;
            // A second send for a type already sent keeps the first timer: the stored value stays
            // 100, not 5000.
            controller.SendEventNotif(food, 100);
            controller.SendEventNotif(food, 5000);
            Assert.Equal(100, EventNotifications.Get(food).Timer);
            // Cancelling clears the sent state, after which a new send takes its own timer.
            controller.CancelEventNotif(food);
            Assert.False(EventNotifications.Get(food).IsSended);
            controller.SendEventNotif(food, 5000);
            Assert.Equal(5000, EventNotifications.Get(food).Timer);
        }

        [Fact]
        public void SettingsChangeSoundFpsLockAndLanguageAndAreKept()
        {
            Play.Start();
            Play.Island("HomeLocation");
            // The HUD's Settings button opens SettingsUI; the click is invoked directly with no
            // pointer event.
            Child<Button>(SimpleUI.SimpleUI.Instance.Get<HUDView>(), "Settings").OnPointerClick(null);
            var settings = SimpleUI.SimpleUI.Instance.Get<SettingsUI>();
            Assert.True(settings.gameObject.activeInHierarchy);
            // One frame lets the window localise its texts before the Close label is read.
            Engine.Frame();
            var label = Child<Text>(settings, "Close/Text");
            Assert.Equal("OK", label.text);

            // Moving the slider doesn't store the sound level yet: it still reads 1 until the
            // window is closed.
            Child<Slider>(settings, "Sound").value = 0.25f;
            Child<Toggle>(settings, "FpsLock").isOn = true;
            Assert.Equal(1f, GetSettingsByType(SettingsType.SoundLevel));
            // Overwriting the label proves that the language change rewrites it; the expected text
            // is OK in the new language too.
            label.text = "stale";
            var language = Child<Dropdown>(settings, "Language");
            // FindIndex yields -1 if no option has this text.
            language.value = language.options.FindIndex(o => o.text == "Русский");
            Assert.Equal("OK", label.text);
            // Closing applies the choices: the window deactivates and the master volume becomes
            // 0.25.
            Child<Button>(settings, "Close").OnPointerClick(null);

            Assert.False(settings.gameObject.activeSelf);
            Assert.Equal(0.25f, MasterAudio.MasterVolumeLevel);
            // After the restart the stored values come back: sound 0.25, a target frame rate of 60
            // from the FPS lock, and language number 3 from the option picked above.
            Play.Restart();
            Assert.Equal(0.25f, GetSettingsByType(SettingsType.SoundLevel));
            Assert.Equal(60, Application.targetFrameRate);
            Assert.Equal(3f, GetSettingsByType(SettingsType.LanguageNumber));
        }

        /// <summary>
        /// Tears down the running game and boots the engine at the PrivacyPolicy scene with the
        /// given folder as persistent data path. The two SceneContents entries tell the engine what
        /// to instantiate when a scene of that name loads.
        /// </summary>
        private static void BootAtPrivacyPolicy(string folder)
        {
            Engine.Quit();
            SingletonMonoBehaviours.DestroyAll();
            Engine.DestroyAll();
            Engine.PersistentDataPath = folder;
            // Instantiate names copies with a (Clone) suffix; renaming restores the plain
            // SceneLoader name.
            Engine.SceneContents["SceneLoader"] = () => Object.Instantiate(Resources.Load<GameObject>("SceneLoader")).name = "SceneLoader";
            Engine.SceneContents["PrivacyPolicy"] = () =>
            {
                Object.Instantiate(Resources.Load<GameObject>("PrivacyPolicyView"));
                Object.Instantiate(Resources.Load<GameObject>("PrivacyPolicyController"));
            };
            Engine.Boot("PrivacyPolicy", typeof(SceneLoader).Assembly);
        }

        [Fact]
        public void ThePrivacyPolicyIsShownAcceptedRecordedAndTheGameGoesOn()
        {
            // A new folder under the temp path gives a first run with no acceptance recorded in
            // it.
            var folder = Path.Combine(Path.GetTempPath(), "raft-" + Guid.NewGuid().ToString("N"));
            BootAtPrivacyPolicy(folder);
            for (var i = 0; i < 5; i++) Engine.Frame();
            var view = Object.FindObjectOfType<PrivacyPolicyView>();
            Assert.StartsWith("Privacy policy", Child<Text>(view, "_text").text);
            Assert.True(Child<Transform>(view, "_viewObj").gameObject.activeSelf);

            // Without the agree toggle, Accept does nothing: the scene stays PrivacyPolicy.
            Child<Button>(view, "_acceptBtn").OnPointerClick(null);
            Engine.Frame();
            Assert.Equal("PrivacyPolicy", SceneNames.CurrentScene);
            Child<Toggle>(view, "_agreeToggle").isOn = true;
            // With the toggle on, Accept leads to the game scene and records policy version 1 in
            // PlayerPrefs.
            Child<Button>(view, "_acceptBtn").OnPointerClick(null);
            Assert.True(Program.RunUntilGameSceneLoaded());
            Assert.Equal(1, PlayerPrefs.GetInt("PrivacyPolicyVersion"));

            // Booting again in the same folder reaches the game scene with no clicks, because the
            // accepted version is recorded.
            BootAtPrivacyPolicy(folder);
            Assert.True(Program.RunUntilGameSceneLoaded());
        }

        [Fact]
        public void TheCheatsPanelButtonsReachTheirModules()
        {
            var sl = Play.Start().SharedLogic;
            var cheats = Object.Instantiate(Resources.Load<GameObject>("CheatsManager")).GetComponent<CheatsManager>();
            Engine.Frame();
            // Pick selects a dropdown option by its text; Click invokes a button directly.
            void Pick(string name, string option) => Child<Dropdown>(cheats, name).value = Child<Dropdown>(cheats, name).options.FindIndex(o => o.text == option);
            void Click(string button) => Child<Button>(cheats, button).OnPointerClick(null);
            // Baselines taken before any button, so the asserts test differences, not absolute
            // amounts.
            var coins = sl.Get<MoneyModule>().GetMoneyAmount();
            var energy = sl.Get<EnergyModule>().GetCurrentEnergy();
            var ropes = sl.Get<PlayerInventoryModule>().Count("res_rope");

            Click("_addCoinsButton");
            Click("_addExpButton");
            Click("_removeEnergyButton");
            Pick("_itemsDropdown", "res_rope");
            Click("_add20");
            Pick("_questsDropdown", "quest_repair_smelter");
            Click("_takeQuest");
            Pick("_specialOffersDropdown", "SpecialOfferWeapon");
            Click("_startOfferBtn");
            Engine.Frame();

            // Expected effects: one coin, ten energy less, level above 2, ten more ropes and the
            // weapon offer active.
            Assert.Equal(coins + 1, sl.Get<MoneyModule>().GetMoneyAmount());
            Assert.Equal(energy - 10, sl.Get<EnergyModule>().GetCurrentEnergy());
            Assert.True(sl.Get<ExperienceModule>().GetLvl() > 2);
            Assert.Equal(ropes + 10, sl.Get<PlayerInventoryModule>().Count("res_rope"));
            Assert.True(sl.Get<SpecialOfferModule>().IsOfferActive("SpecialOfferWeapon"));
            // The panel's time text shows the current UTC year.
            Assert.Contains(DateTime.UtcNow.Year.ToString(), Child<Text>(cheats, "_timeDataText").text);
            // The ropes added by the cheat survive a restart, so the cheat goes through the saved
            // inventory.
            Assert.Equal(ropes + 10, Play.Restart().SharedLogic.Get<PlayerInventoryModule>().Count("res_rope"));
        }

        /// <summary>
        /// A minimal network listener standing in for the game server: each received message is
        /// deserialised as a CmdRequest and answered, reliable and ordered, with a CmdResponse that
        /// echoes the request's Time, carries the status Answer gives and the one-byte payload {7}.
        /// </summary>
        private class Server : INetEventListener
        {
            /// <summary>
            /// Must be set before the first message arrives; a null delegate throws inside the
            /// receive callback.
            /// </summary>
            public Func<CmdRequest, ResponseStatus> Answer;

            public void OnNetworkReceive(NetPeer peer, NetDataReader reader)
            {
                var request = Serializer.Deserialize<CmdRequest>(reader.Data);
                peer.Send(Serializer.Serialize(new CmdResponse { Time = request.Time, Status = Answer(request), Data = new byte[] { 7 } }), SendOptions.ReliableOrdered);
            }

            /// <summary>
            /// The other listener callbacks are left empty; connection, error and latency events
            /// need no reply here.
            /// </summary>
            public void OnPeerConnected(NetPeer peer) { }
            public void OnPeerDisconnected(NetPeer peer, DisconnectInfo disconnectInfo) { }
            public void OnNetworkError(NetEndPoint endPoint, int socketErrorCode) { }
            public void OnNetworkReceiveUnconnected(NetEndPoint remoteEndPoint, NetDataReader reader, UnconnectedMessageType messageType) { }
            public void OnNetworkLatencyUpdate(NetPeer peer, int latency) { }
        }

        [Fact]
        public void OnlineModeStaysOffAndTheClientTalksToTheServerInServerConfigProd()
        {
            Play.Start();
            // Default start-up plays from local state with no connection.
            Assert.True(UnitySharedLogic.UseLocalState);
            Assert.Equal(ConnectionState.Disconnected, UnitySharedLogic.Instance.GetConnectionState());
            // The prod config is copied into the player's folder, then the private
            // SetServerIpAndPort is invoked by reflection to read it; the test expects it to point
            // at the loopback address.
            File.Copy(Path.Combine(Resources.Root, "serverConfigProd.json"), Path.Combine(Play.Folder, "serverConfigProd.json"));
            typeof(UnitySharedLogic).GetMethod("SetServerIpAndPort", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(UnitySharedLogic.Instance, null);
            Assert.Equal("127.0.0.1", NetworkManager.ServerIp);

            var server = new Server { Answer = r => r.Token == "player-1" ? ResponseStatus.Success : ResponseStatus.BadToken };
            // The second argument is the connection key the client has to match.
            var host = new NetManager(server, "raft");
            // Start fails if the configured port is already bound on this machine.
            Assert.True(host.Start(NetworkManager.ServerPort));
            var network = new NetworkManager();
            // Pumps both managers up to 300 times with 10 ms pauses, about three seconds, until
            // done holds; events on both sides are delivered only when polled here, and the final
            // check gives the result.
            bool Poll(Func<bool> done)
            {
                for (var i = 0; i < 300 && !done(); i++, Thread.Sleep(10))
                {
                    host.PollEvents();
                    network.PollEvents();
                }
                return done();
            }
            network.Init();
            Assert.True(Poll(() => network.IsConnected));

            TokenManager.Token = "player-1";
            byte[] loaded = null;
            // A LoadData request with the token the server accepts gets the one-byte payload back.
            var request = new CmdRequest { Time = 1 };
            request.Init(CommandsCodes.LoadData, TokenManager.Token, NetworkManager.Version);
            network.Send(request, data => loaded = data);
            Assert.True(Poll(() => loaded?.Length == 1));

            var refused = (ResponseStatus?)null;
            // A SaveData request under another token is refused; the status reaches the error
            // callback, not the data one.
            request = new CmdRequest { Time = 2 };
            request.Init(CommandsCodes.SaveData, "someone-else", NetworkManager.Version);
            network.Send(request, data => { }, status => refused = status);
            Assert.True(Poll(() => refused != null));
            host.Stop();
            Assert.Equal(ResponseStatus.BadToken, refused);
            // A BadToken answer clears the token and turns saving off.
            Assert.Equal(string.Empty, TokenManager.Token);
            Assert.False(UnitySharedLogic.Instance.CanSave);
            Play.Restart();
            // The "unset" default would show if nothing was stored; empty proves the cleared token
            // was saved.
            Assert.Equal(string.Empty, PlayerPrefs.GetString("NetworkToken", "unset"));
        }

        [Fact]
        public void TheBillingClientSendsItsMessagesAndTakesTheServersAnswer()
        {
            Play.Start();
            // Port 0 lets the system pick a free port, read back through LocalEndpoint for Setup
            // below.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var requests = new byte[2][];
            // Accepts exactly two connections; from each it reads up to 64 bytes in one Read,
            // which may return fewer, and replies: first {1}, then {2, Error}, each followed by
            // the eight bytes of 42. Each connection stays open 200 ms after the reply.
            var server = Task.Run(() =>
            {
                for (var i = 0; i < 2; i++)
                {
                    using (var client = listener.AcceptTcpClient())
                    {
                        requests[i] = new byte[64];
                        client.GetStream().Read(requests[i], 0, 64);
                        var answer = i == 0 ? new byte[] { 1 } : new byte[] { 2, (byte)VerificationResult.Error };
                        var reply = answer.Concat(ConversionRules.LongToBytes(42)).ToArray();
                        client.GetStream().Write(reply, 0, reply.Length);
                        Thread.Sleep(200);
                    }
                }
            });
            var verificator = new GameObject("Billing").AddComponent<BillingVerificator>();
            verificator.Setup(3, new VerificationTimers(1, 600, 60), new ConnectionInfo("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port));
            VerificationResult? result = null;
            long paymentId = 0;
            // The handler records the result and the payment ID the client took from the reply.
            verificator.OnVerificationResult += (r, data) => (result, paymentId) = (r, data.PaymentID);

            verificator.WritePurchaseData(new VerificationData("raft.shopappchest", "token-1", "GPA.1", "a@b.c", true, PurchaseType.Consumable, StoreType.GooglePlay));
            // Frames run, with 5 ms pauses, for at most 600 iterations until the result arrives.
            for (var i = 0; i < 600 && result == null; i++, Thread.Sleep(5))
            {
                Engine.Frame();
            }
            listener.Stop();
            // The server task ends only after both connections, so this fails if the client never
            // made the second one.
            Assert.True(server.Wait(1000));

            Assert.Equal(new byte[] { 1, 5, (byte)'a' }, requests[0].Take(3));
            // The second request starts with the VERIFY_PRODUCT command byte followed by the 42
            // the server sent in its first reply, so the client returns the ID it was given.
            Assert.Equal(new byte[] { (byte)REQUEST_COMMAND.VERIFY_PRODUCT }.Concat(ConversionRules.LongToBytes(42)), requests[1].Take(9));
            // The result comes from the status byte of the second reply.
            Assert.Equal((VerificationResult.Error, 42L), (result, paymentId));
        }

        [Fact]
        public void APendingPurchaseSurvivesARestart()
        {
            Play.Start();
            // The purchase is written with no verification run, so it stays pending when the game
            // restarts.
            new GameObject("Billing").AddComponent<BillingVerificator>()
                .WritePurchaseData(new VerificationData("raft.shopappchest", "token-1", "GPA.1", "a@b.c", true, PurchaseType.Consumable, StoreType.GooglePlay));
            Play.Restart();

            // A new verificator after the restart must hold exactly one pending item in its
            // private write queue; Single throws on none or several.
            var pending = (VerificationData)Play.Field<Queue<IPurchaseData>>(new GameObject("Billing").AddComponent<BillingVerificator>(), "_writeQueue").Single();
            Assert.Equal(("raft.shopappchest", "token-1", "a@b.c", PurchaseType.Consumable), (pending.ProductID, pending.Token, pending.Email, pending.Type));
        }

        /// <summary>
        /// Shared by the two export tests; the dictionary and array converters get their own
        /// converters for their elements, and DefaultTypeConverter comes last in the chain.
        /// </summary>
        private static readonly IValueConverter Converter = new CompositeConverter(new BoolConverter(), new EnumConverter(),
            new DictionaryConverter(new DigitsConverter(), new DefaultTypeConverter()), new ArrayConverter(new DefaultTypeConverter()),
            new DigitsConverter(), new DefaultTypeConverter());

        [Fact]
        public void ASheetReadByUrlConvertsIntoDefinitionFields()
        {
            // Writes a one-row tab-separated sheet and loads it by its file URI, as a sheet would
            // be loaded by address.
            var sheet = Path.Combine(Path.GetTempPath(), "sheet-" + Guid.NewGuid().ToString("N") + ".tsv");
            File.WriteAllText(sheet, "Id\tFromStart\tQuestRewardItem\tQuestRewardExp\tQuestDialogueStart\nquest_x\t1\t{res_wood:2; res_rope:1}\t1 200\t[hi;bye]\n");
            new SpreadsheetLoader().Load(new Uri(sheet).AbsoluteUri, out byte[] bytes);
            // Trim removes the final newline so there are just a header line and one data line,
            // each split into cells at tabs.
            var lines = System.Text.Encoding.UTF8.GetString(bytes).Trim().Split('\n').Select(l => l.Split('\t')).ToArray();

            var quest = new QuestConfig();
            // Each cell goes into the QuestConfig field named by its header: "1" becomes true, "1
            // 200" becomes 1200, the braces a dictionary and the brackets an array.
            for (var i = 0; i < lines[0].Length; i++)
            {
                Converter.Convert(lines[1][i], typeof(QuestConfig).GetField(lines[0][i]), quest);
            }
            // The page name comes from the GooglePageRef attribute on QuestConfig.
            Assert.Equal("QUESTS", typeof(QuestConfig).GetAttributeValue((GooglePageRef p) => p.Name));
            Assert.Equal(("quest_x", true, 1200), (quest.Id, quest.FromStart, quest.QuestRewardExp));
            Assert.Equal(1, quest.QuestRewardItem["res_rope"]);
            Assert.Equal(new[] { "hi", "bye" }, quest.QuestDialogueStart);
        }

        [Fact]
        public void ExportRefusesBadCellsAndTextAndAnUnreachableSheet()
        {
            var quest = new QuestConfig();
            // The bool converter rejects the word "true"; only the form the sheet uses, "1" above,
            // converts.
            Assert.Throws<FormatException>(() => Converter.Convert("true", typeof(QuestConfig).GetField("FromStart"), quest));
            // A repeated key in a dictionary cell throws.
            Assert.ThrowsAny<Exception>(() => Converter.Convert("{a:1;a:2}", typeof(QuestConfig).GetField("QuestRewardItem"), quest));
            // A digits-only chain leaves the field at 0 for "-3".
            new CompositeConverter(new DigitsConverter()).Convert("-3", typeof(QuestConfig).GetField("QuestRewardExp"), quest);
            Assert.Equal(0, quest.QuestRewardExp);
            var validator = new CompositeValidator(new LocalizationValidator());
            Assert.True(validator.IsValid("Raft"));
            Assert.False(validator.IsValid("Raft\u00aa"));
            // Nothing listens on loopback port 9 here, so the load throws a WebException.
            Assert.Throws<WebException>(() => new SpreadsheetLoader().Load("http://127.0.0.1:9/missing", out byte[] _));
        }
    }
}
