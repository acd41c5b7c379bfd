using System;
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
using Core.Settings;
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
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class ServicesTests
    {
        private static T Child<T>(Component parent, string name) where T : Component
        {
            return parent.transform.Find(name).GetComponent<T>();
        }

        private static NotificationView Shown(string controller, string text)
        {
            return NotificationsManager.Instance.transform.Find("Controllers/" + controller + "/Root").GetComponentsInChildren<NotificationView>(true)
                .FirstOrDefault(v => v.IsShowing && Child<Text>(v, "_label").text == text);
        }

        [Fact]
        public void NotificationsShowOneAtATimeEachByItsControllerAndEventNotificationsKeepTheirState()
        {
            Play.Start();
            Notifications.Queue.Clear();
            Notifications.Add(new NotifSettings("big", null, NotifType.Big));
            HUDView.Notify("small");
            Notifications.Add(new NotifSettings("default", null, NotifType.Default));

            Assert.True(Engine.RunUntil(() => Shown("Big", "big") != null, 100));
            for (var i = 0; i < 30; i++) Engine.Frame();
            Assert.Null(Shown("Small", "small"));
            Assert.True(Engine.RunUntil(() => Shown("Small", "small") != null, 200));
            Assert.Null(Shown("Big", "big"));
            Assert.True(Engine.RunUntil(() => Shown("Default", "default") != null, 200));

            new GameObject("NotifyController", typeof(NotifyController));
            Engine.Frame();
            NotifyController.Instance.SendEventNotif(EventNotificationType.EndTravel, 300);
            Play.Restart();
            var sent = EventNotifications.Get(EventNotificationType.EndTravel);
            Assert.True(sent.IsSended);
            Assert.InRange(sent.GetSecondsRemaining(), 290, 300);
        }

        [Fact]
        public void APopUpWaitsWhileAWindowIsOpenOnTheWorldMapAndASentEventNotificationWaitsOutItsCoolDown()
        {
            Play.Start();
            Notifications.Queue.Clear();
            SimpleUI.SimpleUI.Instance.Show<SettingsUI>();
            HUDView.Notify("later");
            for (var i = 0; i < 60; i++) Engine.Frame();
            Assert.Null(Shown("Small", "later"));
            SimpleUI.SimpleUI.Instance.Hide<SettingsUI>();
            Assert.True(Engine.RunUntil(() => Shown("Small", "later") != null, 60));

            var controller = new GameObject("NotifyController", typeof(NotifyController)).GetComponent<NotifyController>();
            Engine.Frame();
            controller.SendEventNotif(EventNotificationType.FoodChest, 100);
            controller.SendEventNotif(EventNotificationType.FoodChest, 5000);
            Assert.Equal(100, EventNotifications.Get(EventNotificationType.FoodChest).Timer);
            controller.CancelEventNotif(EventNotificationType.FoodChest);
            Assert.False(EventNotifications.Get(EventNotificationType.FoodChest).IsSended);
            controller.SendEventNotif(EventNotificationType.FoodChest, 5000);
            Assert.Equal(5000, EventNotifications.Get(EventNotificationType.FoodChest).Timer);
        }

        [Fact]
        public void SettingsChangeSoundFpsLockAndLanguageAndAreKept()
        {
            Play.Start();
            var label = new GameObject("Label", typeof(Text)).GetComponent<Text>();
            label.text = "ok_key";
            label.gameObject.AddComponent<Localization.LocalizedLabel>();
            SimpleUI.SimpleUI.Instance.Show<SettingsUI>();
            Engine.Frame();
            var settings = SimpleUI.SimpleUI.Instance.Get<SettingsUI>();
            Assert.Equal("OK", label.text);

            Child<Slider>(settings, "Sound").value = 0.25f;
            Child<Toggle>(settings, "FpsLock").isOn = true;
            Assert.Equal(1f, SettingsController.GetSettingsByType(SettingsController.SettingsType.SoundLevel));
            label.text = "stale";
            Child<Dropdown>(settings, "Language").onValueChanged.Invoke((int)GameLocalization.LanguageType.ru);
            Assert.Equal("OK", label.text);
            Child<Button>(settings, "Close").OnPointerClick(null);

            Assert.False(settings.gameObject.activeSelf);
            Assert.Equal(0.25f, MasterAudio.MasterVolumeLevel);
            Assert.Equal(60, Application.targetFrameRate);
            Play.Restart();
            Assert.Equal(0.25f, SettingsController.GetSettingsByType(SettingsController.SettingsType.SoundLevel));
            Assert.Equal(0.25f, MasterAudio.MasterVolumeLevel);
            Assert.Equal(60, Application.targetFrameRate);
            Assert.Equal(3f, SettingsController.GetSettingsByType(SettingsController.SettingsType.LanguageNumber));
        }

        private static void BootAtPrivacyPolicy(string folder)
        {
            Engine.Quit();
            SingletonMonoBehaviours.DestroyAll();
            Engine.DestroyAll();
            Engine.PersistentDataPath = folder;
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
            var folder = Path.Combine(Path.GetTempPath(), "raft-" + Guid.NewGuid().ToString("N"));
            BootAtPrivacyPolicy(folder);
            for (var i = 0; i < 5; i++) Engine.Frame();
            var view = Object.FindObjectOfType<PrivacyPolicyView>();
            Assert.StartsWith("Privacy policy", Child<Text>(view, "_text").text);
            Assert.True(Child<Transform>(view, "_viewObj").gameObject.activeSelf);

            Child<Button>(view, "_acceptBtn").OnPointerClick(null);
            Engine.Frame();
            Assert.Equal("PrivacyPolicy", SceneNames.CurrentScene);
            Child<Toggle>(view, "_agreeToggle").isOn = true;
            Child<Button>(view, "_acceptBtn").OnPointerClick(null);
            Assert.True(Program.RunUntilGameSceneLoaded());
            Assert.Equal(1, PlayerPrefs.GetInt("PrivacyPolicyVersion"));

            BootAtPrivacyPolicy(folder);
            Assert.True(Program.RunUntilGameSceneLoaded());
        }

        [Fact]
        public void TheCheatsPanelButtonsReachTheirModules()
        {
            var sl = Play.Start().SharedLogic;
            var cheats = Object.Instantiate(Resources.Load<GameObject>("CheatsManager")).GetComponent<CheatsManager>();
            Engine.Frame();
            void Pick(string dropdown, string option)
            {
                var d = Child<Dropdown>(cheats, dropdown);
                d.value = d.options.FindIndex(o => o.text == option);
            }
            void Click(string button) => Child<Button>(cheats, button).OnPointerClick(null);
            var coins = sl.Get<MoneyModule>().GetMoneyAmount();
            var energy = sl.Get<EnergyModule>().GetCurrentEnergy();
            var ropes = sl.Get<PlayerInventoryModule>().Count("res_rope");

            Click("_addCoinsButton");
            Click("_addBlackCoinsButton");
            Click("_addExpButton");
            Click("_removeEnergyButton");
            Pick("_itemsDropdown", "res_rope");
            Click("_add20");
            Child<InputField>(cheats, "_addItemsInputField").text = "3";
            Click("_addItemsToMailbox");
            Pick("_questsDropdown", "quest_repair_smelter");
            Click("_takeQuest");
            Pick("_specialOffersDropdown", "SpecialOfferWeapon");
            Click("_startOfferBtn");
            Engine.Frame();

            Assert.Equal(coins + 1, sl.Get<MoneyModule>().GetMoneyAmount());
            Assert.Equal(2, sl.Get<BlackMarkModule>().GetMarksAmount());
            Assert.Equal(energy - 10, sl.Get<EnergyModule>().GetCurrentEnergy());
            Assert.True(sl.Get<ExperienceModule>().GetLvl() > 2);
            Assert.Equal(ropes + 10, sl.Get<PlayerInventoryModule>().Count("res_rope"));
            Assert.Contains(sl.Get<MailStorageModule>().GetAllItems(), m => m.ItemId == "res_rope" && m.Count.Value == 3);
            Assert.True(sl.Get<SpecialOfferModule>().IsOfferActive("SpecialOfferWeapon"));
            Assert.Contains(DateTime.UtcNow.Year.ToString(), Child<Text>(cheats, "_timeDataText").text);
            sl = Play.Restart().SharedLogic;
            Assert.Equal(coins + 1, sl.Get<MoneyModule>().GetMoneyAmount());
            Assert.Equal(ropes + 10, sl.Get<PlayerInventoryModule>().Count("res_rope"));
        }

        private class Server : INetEventListener
        {
            public Func<CmdRequest, ResponseStatus> Answer;

            public void OnNetworkReceive(NetPeer peer, NetDataReader reader)
            {
                var request = Serializer.Deserialize<CmdRequest>(reader.Data);
                var response = new CmdResponse { Time = request.Time, Command = request.Command, Status = Answer(request), Data = new byte[] { 7 } };
                peer.Send(Serializer.Serialize(response), SendOptions.ReliableOrdered);
            }

            public void OnPeerConnected(NetPeer peer) { }
            public void OnPeerDisconnected(NetPeer peer, DisconnectInfo disconnectInfo) { }
            public void OnNetworkError(NetEndPoint endPoint, int socketErrorCode) { }
            public void OnNetworkReceiveUnconnected(NetEndPoint remoteEndPoint, NetDataReader reader, UnconnectedMessageType messageType) { }
            public void OnNetworkLatencyUpdate(NetPeer peer, int latency) { }
        }

        [Fact]
        public void OnlineModeStaysOffAndTheNetworkClientTalksToTheServerNamedInServerConfigProd()
        {
            Play.Start();
            Assert.True(UnitySharedLogic.UseLocalState);
            Assert.Equal(ConnectionState.Disconnected, UnitySharedLogic.Instance.GetConnectionState());
            File.Copy(Path.Combine(Resources.Root, "serverConfigProd.json"), Path.Combine(Play.Folder, "serverConfigProd.json"));
            typeof(UnitySharedLogic).GetMethod("SetServerIpAndPort", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(UnitySharedLogic.Instance, null);
            Assert.Equal("127.0.0.1", NetworkManager.ServerIp);

            var server = new Server { Answer = r => r.Token == "player-1" ? ResponseStatus.Success : ResponseStatus.BadToken };
            var host = new NetManager(server, "raft");
            Assert.True(host.Start(NetworkManager.ServerPort));
            var network = new NetworkManager();
            bool Poll(Func<bool> done)
            {
                for (var i = 0; i < 300 && !done(); i++)
                {
                    host.PollEvents();
                    network.PollEvents();
                    Thread.Sleep(10);
                }
                return done();
            }
            network.Init();
            Assert.True(Poll(() => network.IsConnected));

            TokenManager.Token = "player-1";
            byte[] loaded = null;
            var request = new CmdRequest { Time = 1 };
            request.Init(CommandsCodes.LoadData, TokenManager.Token, NetworkManager.Version);
            network.Send(request, data => loaded = data);
            Assert.True(Poll(() => loaded != null));
            Assert.Equal(new byte[] { 7 }, loaded);

            var refused = (ResponseStatus?)null;
            request = new CmdRequest { Time = 2 };
            request.Init(CommandsCodes.SaveData, "someone-else", NetworkManager.Version);
            network.Send(request, data => { }, status => refused = status);
            Assert.True(Poll(() => refused != null));
            host.Stop();
            Assert.Equal(ResponseStatus.BadToken, refused);
            Assert.Equal(string.Empty, TokenManager.Token);
            Assert.False(UnitySharedLogic.Instance.CanSave);
            Play.Restart();
            Assert.Equal(string.Empty, PlayerPrefs.GetString("NetworkToken", "unset"));
        }

        [Fact]
        public void TheBillingVerificationClientSendsItsMessagesAndTakesTheServersAnswer()
        {
            Play.Start();
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var requests = new byte[2][];
            var server = Task.Run(() =>
            {
                for (var i = 0; i < 2; i++)
                {
                    using (var client = listener.AcceptTcpClient())
                    {
                        var buffer = new byte[1024];
                        var read = client.GetStream().Read(buffer, 0, buffer.Length);
                        requests[i] = buffer.Take(read).ToArray();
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
            IPurchaseData purchase = null;
            verificator.OnVerificationResult += (r, data) => { result = r; purchase = data; };

            verificator.WritePurchaseData(new VerificationData("raft.shopappchest", "token-1", "GPA.1", "a@b.c", true, PurchaseType.Consumable, StoreType.GooglePlay));
            for (var i = 0; i < 600 && result == null; i++)
            {
                Engine.Frame();
                Thread.Sleep(5);
            }
            listener.Stop();
            Assert.True(server.Wait(1000));

            Assert.Equal(new byte[] { 1, 5, (byte)'a' }, requests[0].Take(3));
            Assert.Equal(new byte[] { (byte)REQUEST_COMMAND.VERIFY_PRODUCT }.Concat(ConversionRules.LongToBytes(42)), requests[1].Take(9));
            Assert.Equal(VerificationResult.Error, result);
            Assert.Equal(42, purchase.PaymentID);
        }

        private class Row
        {
            public string Name;
            public int Count;
            [ExportLib.Range(0f, 1f)] public float Weight;
            public bool Enabled;
            public SettingsController.SettingsType Type;
            public string[] Tags;
            public System.Collections.Generic.Dictionary<string, int> Reward;
        }

        [Fact]
        public void ASheetReadByUrlConvertsIntoDefinitionFields()
        {
            var sheet = Path.Combine(Path.GetTempPath(), "sheet-" + Guid.NewGuid().ToString("N") + ".tsv");
            File.WriteAllText(sheet, "From\tTo\tDistance\tEnergyNeeded\nregion1_home\tregion1_trader\t1 200\t5\n");
            new SpreadsheetLoader().Load(new Uri(sheet).AbsoluteUri, out byte[] bytes);
            var lines = System.Text.Encoding.UTF8.GetString(bytes).Trim().Split('\n').Select(l => l.Split('\t')).ToArray();
            var converter = new CompositeConverter(new BoolConverter(), new EnumConverter(),
                new DictionaryConverter(new DigitsConverter(), new DefaultTypeConverter()), new ArrayConverter(new DefaultTypeConverter()),
                new DigitsConverter(), new DefaultTypeConverter());

            var route = new Route();
            for (var i = 0; i < lines[0].Length; i++)
            {
                converter.Convert(lines[1][i], typeof(Route).GetField(lines[0][i]), route);
            }
            Assert.Equal("ROUTES", typeof(Route).GetAttributeValue((GooglePageRef p) => p.Name));
            Assert.Equal(("region1_home", "region1_trader", 1200, 5), (route.From, route.To, route.Distance, route.EnergyNeeded));

            var row = new Row();
            foreach (var (field, value) in new[] { ("Name", "rope"), ("Count", "3"), ("Weight", "0,5"), ("Enabled", "1"), ("Type", "FpsLock"), ("Tags", "[a;b]"), ("Reward", "{res_wood:2; res_rope:1}") })
            {
                converter.Convert(value, typeof(Row).GetField(field), row);
            }
            Assert.Equal(("rope", 3, 0.5f, true, SettingsController.SettingsType.FpsLock), (row.Name, row.Count, row.Weight, row.Enabled, row.Type));
            Assert.Equal(new[] { "a", "b" }, row.Tags);
            Assert.Equal(1, row.Reward["res_rope"]);
        }

        [Fact]
        public void ExportRulesRejectBadCellsClampRangesAndValidateText()
        {
            var converter = new CompositeConverter(new BoolConverter(), new DigitsConverter());
            var row = new Row();
            Assert.Throws<FormatException>(() => converter.Convert("true", typeof(Row).GetField("Enabled"), row));
            Assert.Throws<NullReferenceException>(() => new BoolConverter().Convert(null, typeof(Row).GetField("Enabled"), row));
            Assert.ThrowsAny<Exception>(() => new DictionaryConverter(new DefaultTypeConverter()).Convert("{a:1;a:2}", typeof(Row).GetField("Reward"), row));
            converter.Convert("-3", typeof(Row).GetField("Count"), row);
            Assert.Equal(0, row.Count);

            var validator = new CompositeValidator(new LocalizationValidator());
            Assert.True(validator.IsValid("Raft"));
            Assert.False(validator.IsValid("Raftª"));
            Assert.Equal(1f, "1.5".RangeIfNumeric(typeof(Row).GetField("Weight")));
            Assert.Throws<WebException>(() => new SpreadsheetLoader().Load("http://127.0.0.1:9/missing", out byte[] _));
        }
    }
}
