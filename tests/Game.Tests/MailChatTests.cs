/*
 * Drives the game's mail, chat, black list and report windows and checks both what they show and
 * what reached the fixture's server. Each test opens windows through the shared GameFixture and
 * acts on them in one of two ways: it broadcasts the window's named actions through MsgManager, or
 * it clicks nodes with UICamera. It then advances the player loop by frames, or until a condition
 * holds, and reads UILabel texts, the server's JSON tables or the requests collected during an
 * action. Every test shares one game and one server, so a test saves or re-reads the tables it
 * changes and restores them in finally. It then requests the mail list again or reloads, so the
 * next test starts from the served data. The static helpers find rows by the bracketed names the
 * views give them.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using GamePlayer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The "Game" collection makes xUnit run these tests one at a time against the one GameFixture
    /// it shares, so whatever state one test leaves behind is where the next one begins.
    /// </summary>
    [Collection("Game")]
    public class MailChatTests
    {
        readonly GameFixture m_game;

        /// <summary>
        /// xUnit builds a new instance for every test, so the wait below runs before each test and
        /// not just once for the class.
        /// </summary>
        public MailChatTests(GameFixture game)
        {
            m_game = game;
            // start from the Main screen, after whatever an earlier test left settling (a reload, a scene switch)
            m_game.WaitForMain();
            PlayerLoop.RunFrames(30);
        }

        // The label named name under the list item whose name ends with item (e.g. "[5001][0]mail_list_item").
        static string ItemLabel(string window, string item, string name)
        {
            // The parent is matched with EndsWith, so "[5001][0]mail_list_item" finds the row
            // "[0][5001][0]mail_list_item" whatever its index. The first matching label wins, and
            // when nothing matches the result is null rather than an exception.
            UILabel label = Program.Labels(window).FirstOrDefault(l => l.name == name && l.transform.parent.name.EndsWith(item));
            return label == null ? null : label.text;
        }

        /// <summary>
        /// Returns the names of the window's active descendants that end in suffix, in hierarchy
        /// order. Passing false to GetComponentsInChildren leaves hidden rows out, and the "]" test
        /// keeps only bracketed rows, so a bare node named "mail_list_item" does not count.
        /// GameObject.Find sees only active objects, so a closed window makes this throw.
        /// </summary>
        static List<string> Items(string window, string suffix)
        {
            GameObject go = GameObject.Find(window);
            return go.GetComponentsInChildren<Transform>(false).Where(t => t.name.EndsWith(suffix) && t.name.Contains("]"))
                .Select(t => t.name).ToList();
        }

        // What the mail item's select box sends: its button four levels under the item.
        static Transform SelectButton(string window, string item_suffix)
        {
            // First throws if no active row ends with item_suffix, so the row must already be
            // listed before this is called.
            Transform item = GameObject.Find(window).GetComponentsInChildren<Transform>(false).First(t => t.name.EndsWith(item_suffix));
            Transform t = item;
            // These are the nodes the view climbs through on its way from the select box back to
            // the row. Each one that is absent is created as an empty GameObject under the
            // previous node. The returned Transform therefore always exists at that depth, and any
            // nodes created this way stay in the hierarchy afterwards.
            foreach (string name in new[] { "item_move_root", "edit_status", "choice_root", "mail_item_select_click_under" })
            {
                Transform child = t.Find(name);
                if (child == null)
                {
                    // the prefab's node (a placeholder prefab may not hold it)
                    child = new GameObject(name).transform;
                    // Setting parent keeps the new node's world position; only its place in the
                    // hierarchy matters for the climb back to the row.
                    child.parent = t;
                }
                t = child;
            }
            return t;
        }

        [Fact]
        public void MailOpensFromTheMenuWithTheServedMails()
        {
            m_game.Open("Mail");
            try
            {
                // The two rows must appear exactly and in this order. Any mail sent or deleted by
                // an earlier test and not put back makes this fail first.
                Assert.Equal(new[] { "[0][5001][0]mail_list_item", "[1][5002][3]mail_list_item" }, Items("Mail_uiwindow", "mail_list_item"));
                Assert.Equal("Bertram", ItemLabel("Mail_uiwindow", "[5001][0]mail_list_item", "title_lb"));
                Assert.Equal("Welcome, my lord", ItemLabel("Mail_uiwindow", "[5001][0]mail_list_item", "content_lb"));
                Assert.Equal("Your city grows", ItemLabel("Mail_uiwindow", "[5002][3]mail_list_item", "content_lb"));
                // the unread count on the mail tab is the server's
                Assert.Equal("1", Program.Labels("Mail_uiwindow").First(l => l.name == "new_num_lb" && l.transform.parent.parent.name == "mail_tab_btn").text);
            }
            finally
            {
                // Mail is closed in finally, so a failed assert does not leave it open on top of
                // the Main screen the next constructor waits for.
                m_game.Close("Mail");
            }
        }

        [Fact]
        public void MarkingAMailReadAndDeletingOneReachTheServer()
        {
            // This snapshot holds the mail list as the test finds it and is put back in finally.
            // mail_details and svr_stat are instead restored from the served files on disk, since
            // no snapshot of them is taken.
            JsonNode saved = m_game.Server.GetTable("svr_mail_total_list");
            m_game.Open("Mail");
            try
            {
                // read: edit, tick the unread mail, "mark read"
                MsgManager.Broadcast(MsgHelper.Action("Mail", "action_mail_edit_btn"), new Hashtable());
                // A few frames let edit mode take effect before the select action is broadcast,
                // and again between each later step.
                PlayerLoop.RunFrames(3);
                // The select node is passed under "button", as a tap on it would pass it. The view
                // climbs from it back to the row to learn which mail was ticked.
                MsgManager.Broadcast(MsgHelper.Action("Mail", "action_mail_item_select_click_under"),
                    new Hashtable { { "button", SelectButton("Mail_uiwindow", "[5002][3]mail_list_item") } });
                PlayerLoop.RunFrames(3);
                MsgManager.Broadcast(MsgHelper.Action("Mail", "action_mail_readed_btn"), new Hashtable());
                // entries[1] is the second mail in the served table. Its head_mail read flag
                // turning to 1 shows the mark-read request reached the server. The wait's result
                // is asserted, so the step fails if this does not happen within the 10f limit.
                Assert.True(PlayerLoop.RunUntil(() => (int)m_game.Server.GetTable("svr_mail_total_list")["entries"][1]["head_mail"]["read"] == 1, 10f));
                // the Tip says so (doc_tips 179)
                Assert.True(PlayerLoop.RunUntil(() => Program.Labels("Tip_uiwindow").Any(l => l.name == "content_desc" && l.text.Trim() == "Marked as read."), 10f));

                // delete: edit, tick the first mail, delete; the list comes back from the server with one mail
                MsgManager.Broadcast(MsgHelper.Action("Mail", "action_mail_edit_btn"), new Hashtable());
                // Edit mode is entered again after the mark-read, and the first mail is then
                // ticked the same way the second one was.
                PlayerLoop.RunFrames(3);
                MsgManager.Broadcast(MsgHelper.Action("Mail", "action_mail_item_select_click_under"),
                    new Hashtable { { "button", SelectButton("Mail_uiwindow", "[5001][0]mail_list_item") } });
                PlayerLoop.RunFrames(3);
                MsgManager.Broadcast(MsgHelper.Action("Mail", "action_mail_delete_btn"), new Hashtable());
                // The server's table drops to one entry as soon as the delete is handled. The
                // game's model and the counters below follow only after the list comes back, so
                // each one gets its own wait.
                Assert.True(PlayerLoop.RunUntil(() => m_game.Server.GetTable("svr_mail_total_list")["entries"].AsArray().Count == 1, 10f));
                Assert.True(PlayerLoop.RunUntil(() => MailModel.GetMainMailList().m_mail_brief_list.Count == 1, 10f));
                // The mail that remains is 5002, so the delete removed the ticked mail 5001 and
                // not the one just marked read.
                Assert.Equal(5002, MailModel.GetMainMailList().m_mail_brief_list[0].m_id);
                // the counters follow the list: one mail, none unread
                Assert.True(PlayerLoop.RunUntil(() => Program.Labels("Mail_uiwindow").Any(l => l.name == "total_message_desc" && l.text == "Total: 1"), 10f));
                Assert.Equal("New: 0", Program.Labels("Mail_uiwindow").First(l => l.name == "new_message_desc").text);
            }
            finally
            {
                m_game.Close("Mail");
                // The cleanup results are not asserted, so a slow reply here cannot replace the
                // test's own failure with a cleanup one.
                m_game.Server.PutTable("mail_details", Served("mail_details"));
                m_game.PutBack("svr_stat", Served("svr_stat"));
                m_game.Server.PutTable("svr_mail_total_list", saved);
                // The game learns of the restored table only by asking for the list again; the
                // wait ends once both served mails are back in the model.
                NetProtocol.AsyncRequest(MailModel.RequestMainMailList(1));
                PlayerLoop.RunUntil(() => MailModel.GetMainMailList().m_mail_brief_list.Count == 2, 10f);
            }
        }

        [Fact]
        public void ChatShowsTheServedMessagesAndSendsToTheChatServer()
        {
            // The chat table is saved because the sends below add lines to its global_list.
            JsonNode saved = m_game.Server.GetTable("svr_chat");
            m_game.Open("Chat", new Hashtable { { "status", 0 } });
            try
            {
                Assert.Contains(Program.Labels("Chat_uiwindow"), l => l.name == "msg_desc" && l.text.Contains("Well met, lords of the kingdom!"));

                // an empty line is not sent
                MsgManager.Broadcast(MsgHelper.Action("Chat", "action_world_send_btn"), new Hashtable { { "world_insert_label", "   " } });
                // Nothing is sent, so there is nothing to wait for. A fixed ten frames run, and
                // then global_list must still hold only its single served line.
                PlayerLoop.RunFrames(10);
                Assert.Single(m_game.Server.GetTable("svr_chat")["global_list"].AsArray());

                // The text travels in the action's "world_insert_label" entry rather than through
                // the input field.
                MsgManager.Broadcast(MsgHelper.Action("Chat", "action_world_send_btn"), new Hashtable { { "world_insert_label", "Hail from the test" } });
                Assert.True(PlayerLoop.RunUntil(() => m_game.Server.GetTable("svr_chat")["global_list"].AsArray().Count == 2, 10f));
                // Each chat line is a JSON array, and the new one is appended after the served
                // line at index 1. Index 3 holds its text and index 2 the sender's name, which
                // here is the logged-in player's.
                JsonArray sent = m_game.Server.GetTable("svr_chat")["global_list"][1].AsArray();
                Assert.Equal("Hail from the test", (string)sent[3]);
                Assert.Equal("Aldric", (string)sent[2]);
                Assert.Contains(Program.Labels("Chat_uiwindow"), l => l.name == "msg_desc" && l.text.Contains("Hail from the test"));
            }
            finally
            {
                m_game.Close("Chat");
                // The saved table goes back even if an assert failed, so the next chat test sees
                // one served line again.
                m_game.Server.PutTable("svr_chat", saved);
            }
        }

        // A chat line shows its sender and time beside its message: the line's name, message and title statuses stand
        // each under a parent of its own, so the message's SetTab leaves them shown.
        [Fact]
        public void AChatLineShowsItsSenderAndTime()
        {
            m_game.Open("Chat", new Hashtable { { "status", 0 } });
            try
            {
                // Lines are named starting with the sender's uid in brackets; [1002] picks the
                // served line of the other player, the same uid the block test sends.
                Transform line = GameObject.Find("Chat_uiwindow").GetComponentsInChildren<Transform>().First(t => t.name.StartsWith("[1002]") && t.name.EndsWith("world_chat_message_item"));
                // Without includeInactive only active labels come back, so each Single below both
                // finds the label and proves it is shown. A label that is hidden, or present
                // twice, fails.
                UILabel[] shown = line.GetComponentsInChildren<UILabel>();
                Assert.Equal("Bertram", shown.Single(l => l.name == "name_desc").text);
                // Only the ending is checked, which leaves the count in front of "d ago" free.
                Assert.EndsWith("d ago", shown.Single(l => l.name == "time_desc").text);
                Assert.Contains("Well met, lords of the kingdom!", shown.Single(l => l.name == "msg_desc").text);
            }
            finally
            {
                m_game.Close("Chat");
            }
        }

        // While Chat is open, DataRefreshCtl's timer asks the chat server for new messages CHAT_MIN_INTERVAL seconds after
        // each answer (timed refreshes hold back only under maintenance or a forced update)
        [Fact]
        public void ChatAsksForNewMessagesAgainAfterItsInterval()
        {
            try
            {
                // Requests returns the chat requests sent while its action runs, so opening Chat
                // must send one straight away.
                Assert.NotEmpty(m_game.Requests("chat", () => m_game.Open("Chat", new Hashtable { { "status", 0 } })));
                // An empty action run for CHAT_MIN_INTERVAL gives the timer room to fire, and a
                // request in that span shows the poll repeats after the first answer.
                Assert.NotEmpty(m_game.Requests("chat", () => { }, Const.CHAT_MIN_INTERVAL));
            }
            finally
            {
                // Chat is closed in finally because its timer keeps polling while it stays open.
                m_game.Close("Chat");
            }
        }

        static Transform Item(string window, string suffix)
        {
            return GameObject.Find(window).GetComponentsInChildren<Transform>(false).First(t => t.name.EndsWith(suffix));
        }

        [Fact]
        public void APlayersMailOpensMailDetailWhereAMessageIsDeletedAloneAndASystemMailOpensItsList()
        {
            // opening a mail marks it read on the server and rewrites its detail: both are put back afterwards
            JsonNode saved = m_game.Server.GetTable("svr_mail_total_list");
            // The detail table is saved too, since opening and deleting messages here rewrite it.
            JsonNode saved_detail = m_game.Server.GetTable("svr_mail_detail_list");
            m_game.Open("Mail");
            try
            {
                // the rows "[<index>][<mail id>][<display type>]mail_list_item", their texts shown; a tap reaches the row action
                Assert.True(Item("Mail_uiwindow", "[5001][0]mail_list_item").Find("content_lb").gameObject.activeInHierarchy);
                Assert.True(UICamera.Click(Item("Mail_uiwindow", "[5001][0]mail_list_item").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("MailDetail_uiwindow"), 10f));
                // Five frames after the window opens let its content fill before any labels are
                // read; later waits after an open follow the same pattern.
                PlayerLoop.RunFrames(5);
                Assert.Equal("Bertram", Label("MailDetail_uiwindow", "mail_page_title"));
                // the conversation: one message from the other player (the others' side of the item)
                // the conversation's messages show, on the others' side: the welcome and the gift's wishes
                UILabel[] shown = GameObject.Find("MailDetail_uiwindow").GetComponentsInChildren<UILabel>().Where(l => l.name == "msg_desc").ToArray();
                Assert.Equal(new[] { "Welcome, my lord", "For your walls." }, shown.Select(l => l.text));
                // Every served message sits under others_status_root. A message the player sent
                // sits under self_status_root instead, as the MailWrite tests check.
                Assert.All(shown, l => Assert.Equal("others_status_root", l.transform.parent.name));
                // a message's copy button opens MailWrite quoting it, with its sender and receiver
                MsgManager.Broadcast(MsgHelper.Action("MailDetail", "action_item_copy_btn"), new Hashtable { { "button", Item("MailDetail_uiwindow", "[5001][1]mail_list_item") } });
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("MailWrite_uiwindow"), 10f));
                // StartsWith checks only the header line, and leaves the quoted text after it
                // free.
                Assert.StartsWith("--- Bertram wrote to Aldric: ---", Label("MailWrite_uiwindow", "content_input"));
                m_game.Close("MailWrite");
                // a message's delete button, confirmed, deletes it alone (mail_del 0:<id>): Mail entered again lists the
                // conversation and its counts as before, and it holds the other message
                MsgManager.Broadcast(MsgHelper.Action("MailDetail", "action_item_delete_btn"),
                    new Hashtable { { "button", Item("MailDetail_uiwindow", "[5001][1]mail_list_item").Find("item_delete_btn") } });
                // The delete first opens Error to ask for confirmation, and nothing goes out until
                // its ok button is clicked inside Requests.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Error_uiwindow"), 5f));
                // A slashed path makes GameObject.Find walk that exact chain of names from the
                // window root, so this clicks the ok button of the update tab.
                var sent = m_game.Requests("mail_del", () => Assert.True(UICamera.Click(GameObject.Find("Error_uiwindow/error_tab_root/recommend_update_tab/ok_btn"))));
                // Assert.Single fails unless exactly one mail_del went out during the click, and
                // key0 then names the single message.
                Assert.Equal("0:5001", Assert.Single(sent)["key0"]);
                m_game.Close("MailDetail");
                m_game.Close("Mail");
                // Mail is closed and opened again, so the counts below are read from a newly
                // opened window rather than the one that was open during the delete.
                m_game.Open("Mail");
                Assert.True(PlayerLoop.RunUntil(() => Program.Labels("Mail_uiwindow").Any(l => l.name == "total_message_desc" && l.text == "Total: 2"), 10f));
                Assert.Equal("New: 1", Program.Labels("Mail_uiwindow").First(l => l.name == "new_message_desc").text);
                Assert.True(UICamera.Click(Item("Mail_uiwindow", "[5001][0]mail_list_item").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("MailDetail_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // The message the delete named is gone and the other remains, so the delete did
                // not take the whole conversation with it.
                Assert.Equal(new[] { "For your walls." }, Program.Labels("MailDetail_uiwindow").Where(l => l.name == "msg_desc").Select(l => l.text));
                m_game.Close("MailDetail");

                // the system mail's row, list and detail are titled System (MAIL_MAIN_LIST_TITLE_LABEL.REPORT)
                Assert.Equal("System", Item("Mail_uiwindow", "[5002][3]mail_list_item").Find("title_lb").GetComponent<UILabel>().text);
                Assert.True(UICamera.Click(Item("Mail_uiwindow", "[5002][3]mail_list_item").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("MailListInfo_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                Assert.Equal("Your city grows", Label("MailListInfo_uiwindow", "content_lb"));
                // its title: the sender doc_mail names for the mail's doc id (doc_guider)
                Assert.Equal("Royal Steward", Label("MailListInfo_uiwindow", "mail_page_title"));
                Assert.Equal("System", Label("MailListInfo_uiwindow", "title_lb"));
                // its rows "[<index>][<mail id>]mail_list_item": a tap opens the mail
                Transform system = Item("MailListInfo_uiwindow", "[5002]mail_list_item");
                // The date label must be shown on the row that MailListInfo lists for the system
                // mail.
                Assert.True(system.Find("date_lb").gameObject.activeInHierarchy);
                Assert.True(UICamera.Click(system.gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("MailDetail_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                Assert.Equal("System", Label("MailDetail_uiwindow", "from_content_lb"));
                // its delete button asks to confirm the delete
                MsgManager.Broadcast(MsgHelper.Action("MailDetail", "action_delete_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Error_uiwindow"), 5f));
                // The confirm prompt is closed without its ok, so the system mail is never deleted
                // and its data stays as served.
                Assert.Contains("Delete this mail?", Program.Labels("Error_uiwindow").Select(l => l.text));
                m_game.Close("Error");
                m_game.Close("MailDetail");
                m_game.Close("MailListInfo");
            }
            finally
            {
                m_game.Close("Mail");
                // PutTheMailsBack also waits for the game's own list, so the next test finds the
                // served mails in both the server and the model.
                PutTheMailsBack(saved, saved_detail);
            }
        }

        // Error opened again shows what its opener asks alone: after a mail delete's prompt (status 1) and a one-button notice,
        // ForgePack's destroy prompt (two buttons) shows both its buttons and its own text only
        [Fact]
        public void EachErrorShowsItsOwnButtonsAndTextAfterAnother()
        {
            try
            {
                m_game.Open("Error", new Hashtable { { "status", 1 }, { "content", DocmData.GetErrorDesc(10140) } });
                m_game.Close("Error");
                // The GameObject from this Open is kept. The third Open's result is not, so the
                // asserts after it read this same object and pass only if Error comes back as that
                // same window.
                GameObject error = m_game.Open("Error", new Hashtable { { "status", 0 }, { "content", DocmData.GetErrorDesc(10146) } });
                Assert.Contains("center_btn", error.GetComponentsInChildren<Transform>().Select(t => t.name));
                m_game.Close("Error");
                m_game.Open("Error", new Hashtable { { "status", 0 }, { "content", DocmData.GetLabel(49215) }, { "button_num", 2 },
                    { "left_btn_lb", DocmData.GetLabel(49216) }, { "right_btn_lb", DocmData.GetLabel(49217) } });
                // Without includeInactive only active nodes are listed, so the checks are about
                // what shows: both side buttons active, and the center button hidden or absent.
                string[] shown = error.GetComponentsInChildren<Transform>().Select(t => t.name).ToArray();
                Assert.Contains("left_btn", shown);
                Assert.Contains("right_btn", shown);
                Assert.DoesNotContain("center_btn", shown);
                // Among the labels ending in _desc, only one is active and it holds the third
                // prompt's text, so nothing from the earlier notices lingers.
                Assert.Equal(new[] { DocmData.GetLabel(49215) }, error.GetComponentsInChildren<UILabel>().Where(l => l.name.EndsWith("_desc")).Select(l => l.text));
            }
            finally
            {
                // Error is closed even after a failed assert, since a prompt left open would sit
                // over the next test's windows.
                m_game.Close("Error");
            }
        }

        // MailListInfo in edit mode: a mail's select button (four levels under its row, as MailListInfoCtl climbs back to
        // it) marks the mail, and the delete button deletes the marked mails on the server.
        [Fact]
        public void MailListInfoDeletesTheMailSelectedInEditMode()
        {
            JsonNode saved = m_game.Server.GetTable("svr_mail_total_list");
            JsonNode saved_detail = m_game.Server.GetTable("svr_mail_detail_list");
            m_game.Open("Mail");
            try
            {
                Assert.True(UICamera.Click(Item("Mail_uiwindow", "[5002][3]mail_list_item").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("MailListInfo_uiwindow"), 10f));
                // Edit mode is entered through the window's action, and the select node is then
                // clicked by its path from the row.
                MsgManager.Broadcast(MsgHelper.Action("MailListInfo", "action_mail_edit_btn"), new Hashtable());
                PlayerLoop.RunFrames(5);
                Transform mail = Item("MailListInfo_uiwindow", "[5002]mail_list_item");
                Assert.True(UICamera.Click(mail.Find("normal_mail_status/item_move_root/edit_status/mail_item_select_click_under")));
                PlayerLoop.RunFrames(5);
                // activeSelf reads only the node's own flag, so the selected background counts as
                // on even if a parent tab keeps it out of view.
                Assert.True(mail.Find("edit_mail_status/choice_tab_selected_bg").gameObject.activeSelf);
                var sent = m_game.Requests("mail_del", () => MsgManager.Broadcast(MsgHelper.Action("MailListInfo", "action_mail_delete_btn"), new Hashtable()));
                // Exactly one mail_del went out during the delete action, naming the system mail.
                Assert.Equal("0:5002", Assert.Single(sent)["key0"]);
            }
            finally
            {
                m_game.Close("MailListInfo");
                m_game.Close("Mail");
                PutTheMailsBack(saved, saved_detail);
            }
        }

        // the served mails as they were, in the game's mail list too
        void PutTheMailsBack(JsonNode saved, JsonNode saved_detail)
        {
            m_game.Server.PutTable("mail_details", Served("mail_details"));
            m_game.PutBack("svr_stat", Served("svr_stat"));
            m_game.Server.PutTable("svr_mail_detail_list", saved_detail);
            m_game.Server.PutTable("svr_mail_total_list", saved);
            NetProtocol.AsyncRequest(MailModel.RequestMainMailList(1));
            // Counts the saved entries whose head_mail.read is 0. For example, with two mails of
            // which one is unread, this gives 1, and the wait below ends once one brief has
            // m_unread_num above 0 or m_has_read false.
            int unread = saved["entries"].AsArray().Count(m => (int)m["head_mail"]["read"] == 0);
            PlayerLoop.RunUntil(() => MailModel.GetMainMailList().m_mail_brief_list.Count(m => m.m_unread_num > 0 || !m.m_has_read) == unread, 10f);
            // The wait's result is ignored, and one more second of loop time runs whether or not
            // it succeeded.
            PlayerLoop.Run(1f);
        }

        // a table as the server's data serves it
        static JsonNode Served(string table)
        {
            // Reads <data dir>/tables/<table>.json on each call; for example, Served("svr_stat")
            // parses tables/svr_stat.json. Each call returns a new node, so a caller may change it
            // without affecting the file or other callers.
            return JsonNode.Parse(File.ReadAllText(Path.Combine(GameServerStandIn.GameServer.DefaultDataDir(), "tables", table + ".json")));
        }

        // A mail marked read counts no more on the mail tab (svr_stat follows the list) and shows read in its list, which
        // comes from the conversations the server keeps; deleted there, it does not come back.
        [Fact]
        public void AMailReadThenDeletedStaysSoInTheCountAndItsList()
        {
            JsonNode saved = m_game.Server.GetTable("svr_mail_total_list");
            JsonNode saved_detail = m_game.Server.GetTable("svr_mail_detail_list");
            m_game.Open("Mail");
            try
            {
                MsgManager.Broadcast(MsgHelper.Action("Mail", "action_mail_edit_btn"), new Hashtable());
                PlayerLoop.RunFrames(3);
                MsgManager.Broadcast(MsgHelper.Action("Mail", "action_mail_item_select_click_under"),
                    new Hashtable { { "button", SelectButton("Mail_uiwindow", "[5002][3]mail_list_item") } });
                PlayerLoop.RunFrames(3);
                // The mail_read requests that Requests returns are not checked; it is used here to
                // run the read action.
                m_game.Requests("mail_read", () => MsgManager.Broadcast(MsgHelper.Action("Mail", "action_mail_readed_btn"), new Hashtable()));
                MsgManager.Broadcast(MsgHelper.Action("Mail", "action_mail_tab_btn"), new Hashtable());
                MsgManager.Broadcast(MsgHelper.Action("Mail", "action_mail_done_btn"), new Hashtable());
                PlayerLoop.Run(1f);
                // The badge may still exist but must not be active anywhere along its chain, which
                // is what the count dropping to zero shows.
                Assert.DoesNotContain(Program.Labels("Mail_uiwindow"), l => l.name == "new_num_lb" && l.transform.parent.parent.name == "mail_tab_btn" && l.gameObject.activeInHierarchy);

                Assert.True(UICamera.Click(Item("Mail_uiwindow", "[5002][3]mail_list_item").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("MailListInfo_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                Transform mail = Item("MailListInfo_uiwindow", "[5002]mail_list_item");
                Assert.True(mail.Find("normal_mail_status/no_unread_status").gameObject.activeInHierarchy);
                MsgManager.Broadcast(MsgHelper.Action("MailListInfo", "action_mail_edit_btn"), new Hashtable());
                PlayerLoop.RunFrames(5);
                // The select node is clicked by its path below the row, and then the delete action
                // runs inside Requests.
                Assert.True(UICamera.Click(mail.Find("normal_mail_status/item_move_root/edit_status/mail_item_select_click_under")));
                m_game.Requests("mail_del", () => MsgManager.Broadcast(MsgHelper.Action("MailListInfo", "action_mail_delete_btn"), new Hashtable()));
                PlayerLoop.Run(1f);
                // This passes either when MailListInfo closed itself or when it stays open without
                // the deleted row.
                Assert.False(Program.IsOpen("MailListInfo_uiwindow") && Items("MailListInfo_uiwindow", "[5002]mail_list_item").Count > 0);
            }
            finally
            {
                m_game.Close("MailListInfo");
                m_game.Close("Mail");
                PutTheMailsBack(saved, saved_detail);
            }
        }

        // A player's mail (Bertram's conversation), starred, can't be deleted and says so; its block button asks to
        // block the player.
        [Fact]
        public void APlayersStarredMailSaysItCantBeDeletedAndItsBlockButtonAsksToBlock()
        {
            JsonNode saved = m_game.Server.GetTable("svr_mail_total_list");
            m_game.Open("Mail");
            try
            {
                Assert.True(UICamera.Click(Item("Mail_uiwindow", "[5001][0]mail_list_item").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("MailDetail_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // The mark button stars the mail. It is sent once more at the end to take the star
                // off, and the list is also restored from the snapshot in finally.
                MsgManager.Broadcast(MsgHelper.Action("MailDetail", "action_mail_mark_btn"), new Hashtable());
                PlayerLoop.RunFrames(5);
                MsgManager.Broadcast(MsgHelper.Action("MailDetail", "action_mail_delete_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Error_uiwindow"), 5f));
                Assert.Contains("Starred mails can't be deleted. Unstar it first.", Program.Labels("Error_uiwindow").Select(l => l.text));
                m_game.Close("Error");

                // Only the prompt's texts are checked, and it is closed in finally without its
                // confirm button, so nobody is blocked.
                MsgManager.Broadcast(MsgHelper.Action("MailDetail", "action_block_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("PromptInfo_uiwindow"), 5f));
                PlayerLoop.RunFrames(5);
                List<string> prompt = Program.Labels("PromptInfo_uiwindow").Select(l => l.text).ToList();
                Assert.Contains("Block Player", prompt);
                Assert.Contains("Block this player? You will no longer see their mails and chat.", prompt);
                MsgManager.Broadcast(MsgHelper.Action("MailDetail", "action_mail_mark_btn"), new Hashtable());
                PlayerLoop.RunFrames(5);
            }
            finally
            {
                m_game.Close("PromptInfo");
                m_game.Close("Error");
                m_game.Close("MailDetail");
                m_game.Close("Mail");
                m_game.Server.PutTable("svr_mail_total_list", saved);
                // The list is requested again so the model drops the star, followed by one second
                // of loop time with no check on the result.
                NetProtocol.AsyncRequest(MailModel.RequestMainMailList(1));
                PlayerLoop.Run(1f);
            }
        }

        // what the view wrote in a label (a placeholder prefab may hold it in a node a tab hid)
        // The node at a path of names under t, among its existing children (no placeholder made), or null.
        static Transform Child(Transform t, string path)
        {
            foreach (string name in path.Split('/'))
            {
                // Each step looks only at direct children and never creates one. For example,
                // "life_root/0_slot_root/lb_status/lb" walks four levels down, and once a step
                // finds nothing, t stays null to the end.
                t = t == null ? null : Enumerable.Range(0, t.childCount).Select(t.GetChild).FirstOrDefault(c => c.name == name);
            }
            return t;
        }

        static IEnumerable<UILabel> AllLabels(string window)
        {
            // Passing true includes labels under inactive nodes, which Items and the default
            // GetComponentsInChildren calls leave out.
            return GameObject.Find(window).GetComponentsInChildren<UILabel>(true);
        }

        static string Label(string window, string name)
        {
            // The first label with that name in hierarchy order wins, so with several labels of
            // the same name only the first is read; the result is null when there is none.
            UILabel label = AllLabels(window).FirstOrDefault(l => l.name == name);
            return label == null ? null : label.text;
        }

        /// <summary>
        /// Writes each label in the window to the console on a line of its own. A line holds the
        /// label's path below the window, then its text, then its full path from the scene root,
        /// with + after active nodes and - after inactive ones, as in "LABEL root/title_lb = Title
        /// Mail_uiwindow+/root-/title_lb+/".
        /// </summary>
        static void Dump(string window)
        {
            foreach (UILabel l in GameObject.Find(window).GetComponentsInChildren<UILabel>(true))
            {
                string p = l.name;
                // The loop stops at the window's own node, so p is relative to the window. If no
                // ancestor has the window's name, the path runs all the way to the scene root.
                for (Transform x = l.transform.parent; x != null && x.name != window; x = x.parent) p = x.name + "/" + p;
                string a = "";
                for (Transform x = l.transform; x != null; x = x.parent) a = x.name + (x.gameObject.activeSelf ? "+" : "-") + "/" + a;
                System.Console.WriteLine("LABEL " + p + " = " + l.text + " " + a);
            }
        }

        /// <summary>
        /// Sets the text where the send action will read it: through UIInput.value when the node
        /// has an input, and otherwise straight into its UILabel. Inactive nodes count, and First
        /// throws if no node has the name.
        /// </summary>
        static void SetInput(string window, string name, string value)
        {
            Transform t = GameObject.Find(window).GetComponentsInChildren<Transform>(true).First(x => x.name == name);
            UIInput input = t.GetComponent<UIInput>();
            if (input != null) input.value = value; else t.GetComponent<UILabel>().text = value;
        }

        [Fact]
        public void MailWriteChecksTheAddressAndSendsTheMail()
        {
            JsonNode saved = m_game.Server.GetTable("svr_mail_total_list");
            JsonNode saved_detail = m_game.Server.GetTable("svr_mail_detail_list");
            m_game.Open("Mail");
            try
            {
                MsgManager.Broadcast(MsgHelper.Action("Mail", "action_write_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("MailWrite_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);

                // no address: the error says so and nothing goes out
                SetInput("MailWrite_uiwindow", "to_input", "");
                SetInput("MailWrite_uiwindow", "content_input", "Meet me at the river");
                // The mail_send count is taken before either send, so the wait below can pick out
                // the one new request among those that earlier tests made.
                int sent = m_game.Server.Requests.Count(r => r["command"] == "mail_send");
                MsgManager.Broadcast(MsgHelper.Action("MailWrite", "action_send_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Error_uiwindow") && Program.Labels("Error_uiwindow").Any(l => l.text == "Enter who the mail is for."), 10f));
                m_game.Close("Error");

                SetInput("MailWrite_uiwindow", "to_input", "Bertram");
                MsgManager.Broadcast(MsgHelper.Action("MailWrite", "action_send_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => m_game.Server.Requests.Count(r => r["command"] == "mail_send") == sent + 1, 10f));
                // Last picks the newest mail_send. key1 carries the address and key3 the content,
                // as the asserts below read them.
                var req = m_game.Server.Requests.Last(r => r["command"] == "mail_send");
                Assert.Equal("Bertram", req["key1"]);
                Assert.Equal("Meet me at the river", req["key3"]);
                // the conversation with Bertram holds it, on the player's side
                Assert.True(UICamera.Click(Item("Mail_uiwindow", "[5001][0]mail_list_item").gameObject));
                // The sent mail must show on the player's own side, under self_status_root, in the
                // existing conversation.
                Assert.True(PlayerLoop.RunUntil(() => Program.Labels("MailDetail_uiwindow").Any(l => l.name == "msg_desc" && l.text == "Meet me at the river" && l.transform.parent.name == "self_status_root"), 10f));
                // a first mail to players with no conversation starts one each: their rows in the list (four rows in all, the
                // list as tall as the screen), a detail with the mail sent
                m_game.Close("MailDetail");
                MsgManager.Broadcast(MsgHelper.Action("Mail", "action_write_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("MailWrite_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // The two addresses are separated by ';', and the list titles each new
                // conversation as it shows them, with a bracketed prefix in front of the name.
                SetInput("MailWrite_uiwindow", "to_input", "Oswin;Corwin");
                SetInput("MailWrite_uiwindow", "content_input", "Well met, Oswin");
                m_game.Requests("mail_send", () => MsgManager.Broadcast(MsgHelper.Action("MailWrite", "action_send_btn"), new Hashtable()));
                // Four rows means the two served mails plus one for each new recipient.
                Assert.True(PlayerLoop.RunUntil(() => Items("Mail_uiwindow", "mail_list_item").Count == 4, 10f));
                // The sequence also fixes the order: the served rows first, then the new
                // conversations in the order the addresses were given.
                Assert.Equal(new[] { "Bertram", "System", "[IRW]Oswin", "[SOK]Corwin" }, Program.Labels("Mail_uiwindow").Where(l => l.name == "title_lb").Select(l => l.text));
                // The title label's parent is the row, so the click goes to the object the list
                // built for that conversation.
                Transform row = Program.Labels("Mail_uiwindow").First(l => l.name == "title_lb" && l.text == "[IRW]Oswin").transform.parent;
                Assert.True(UICamera.Click(row.gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.Labels("MailDetail_uiwindow").Any(l => l.name == "msg_desc" && l.text == "Well met, Oswin" && l.transform.parent.name == "self_status_root"), 10f));
            }
            finally
            {
                m_game.Close("MailDetail");
                m_game.Close("MailWrite");
                m_game.Close("Mail");
                PutTheMailsBack(saved, saved_detail);
            }
        }

        // After Bertram's conversation is deleted, a mail to "Bertram;Corwin" (mail_send, key1 "Bertram:Corwin") starts a
        // conversation with each: both rows listed, Bertram's detail holding the mail sent
        [Fact]
        public void AMailToTwoPlayersAfterDeletingAConversationIsListedForEach()
        {
            JsonNode saved = m_game.Server.GetTable("svr_mail_total_list");
            JsonNode saved_detail = m_game.Server.GetTable("svr_mail_detail_list");
            m_game.Open("Mail");
            try
            {
                MsgManager.Broadcast(MsgHelper.Action("Mail", "action_mail_edit_btn"), new Hashtable());
                PlayerLoop.RunFrames(3);
                MsgManager.Broadcast(MsgHelper.Action("Mail", "action_mail_item_select_click_under"),
                    new Hashtable { { "button", SelectButton("Mail_uiwindow", "[5001][0]mail_list_item") } });
                PlayerLoop.RunFrames(3);
                // The list's delete of the whole conversation sends key0 "1:5001". MailDetail's
                // single-message delete sent "0:5001" for the same mail.
                Assert.Equal("1:5001", m_game.Requests("mail_del", () => MsgManager.Broadcast(MsgHelper.Action("Mail", "action_mail_delete_btn"), new Hashtable())).Single()["key0"]);
                // The model must be down to the system mail before writing, so the mail to the
                // deleted conversation's player starts a new one.
                Assert.True(PlayerLoop.RunUntil(() => MailModel.GetMainMailList().m_mail_brief_list.Count == 1, 10f));
                MsgManager.Broadcast(MsgHelper.Action("Mail", "action_write_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("MailWrite_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                SetInput("MailWrite_uiwindow", "to_input", "Bertram;Corwin");
                SetInput("MailWrite_uiwindow", "content_input", "To you both");
                Assert.Equal("Bertram:Corwin", m_game.Requests("mail_send", () => MsgManager.Broadcast(MsgHelper.Action("MailWrite", "action_send_btn"), new Hashtable())).Single()["key1"]);
                // Both recipients must be listed, and each is found by its exact title text.
                Assert.True(PlayerLoop.RunUntil(() => new[] { "Bertram", "[SOK]Corwin" }.All(n => Program.Labels("Mail_uiwindow").Any(l => l.name == "title_lb" && l.text == n)), 10f));
                Transform row = Program.Labels("Mail_uiwindow").First(l => l.name == "title_lb" && l.text == "Bertram").transform.parent;
                Assert.True(UICamera.Click(row.gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.Labels("MailDetail_uiwindow").Any(l => l.name == "msg_desc" && l.text == "To you both" && l.transform.parent.name == "self_status_root"), 10f));
            }
            finally
            {
                m_game.Close("MailDetail");
                m_game.Close("MailWrite");
                m_game.Close("Mail");
                PutTheMailsBack(saved, saved_detail);
            }
        }

        [Fact]
        public void BlackListShowsTheBlockedPlayerAndUnblocksOnTheServer()
        {
            JsonNode saved = m_game.Server.GetTable("svr_blacklist");
            m_game.Open("BlackList");
            try
            {
                // The single row [1003] is the one served blocked player, and the model agrees
                // before anything is clicked.
                Assert.Equal(new[] { "[1003]black_list_item" }, Items("BlackList_uiwindow", "black_list_item"));
                Assert.Equal("Grimwald", Label("BlackList_uiwindow", "player_name_desc"));
                Assert.True(BlackListModel.IsInBlackList(1003));

                // The unblock button is clicked through UICamera, the same way a tap reaches it.
                Assert.True(UICamera.Click(Item("BlackList_uiwindow", "[1003]black_list_item").Find("unblock_btn")));
                // The server's table empties first; the model and then the page follow once the
                // game hears back, so each gets its own wait.
                Assert.True(PlayerLoop.RunUntil(() => m_game.Server.GetTable("svr_blacklist").AsArray().Count == 0, 10f));
                Assert.True(PlayerLoop.RunUntil(() => BlackListModel.GetBlackListBriefList().Count == 0, 10f));
                // the list lies in the page that shows when someone is blocked: nobody left, it hides
                Assert.True(PlayerLoop.RunUntil(() => Items("BlackList_uiwindow", "black_list_item").Count == 0, 10f));
            }
            finally
            {
                m_game.Close("BlackList");
                // The saved black list goes back, so the blocked player is there again for the
                // next test.
                m_game.Server.PutTable("svr_blacklist", saved);
            }
        }
    

        [Fact]
        public void AReportOpensFromTheMailsReportPageWithItsBattleDetailAndBonus()
        {
            JsonNode saved = m_game.Server.GetTable("svr_report_total_list");
            m_game.Open("Mail");
            try
            {
                // The report tab switches the page, and ten frames let its list fill before the
                // rows are read.
                MsgManager.Broadcast(MsgHelper.Action("Mail", "action_report_tab_btn"), new Hashtable());
                PlayerLoop.RunFrames(10);
                Assert.Equal(new[] { "[0][7001][0]report_list_item" }, Items("Mail_uiwindow", "report_list_item"));
                Assert.Equal("Battle Report", ItemLabel("Mail_uiwindow", "[7001][0]report_list_item", "title_lb"));
                Assert.True(UICamera.Click(Item("Mail_uiwindow", "[7001][0]report_list_item").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Report_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // the won attack: its title, the sides' names and the plunder, as ReportModel read them from the served report
                Assert.Equal("Attack Successful", Label("Report_uiwindow", "report_detial_title_lb"));
                Assert.Equal("Aldric", Label("Report_uiwindow", "attack_name"));
                Assert.Equal("Bertram", Label("Report_uiwindow", "defender_name"));
                // the target (wild type 0, at 125,260) is named by the ground the map has there (doc_tile)
                Assert.Equal("Grassland", Label("Report_uiwindow", "describe_desc4"));
                Assert.Equal("K:1 X:125 Y:260", AllLabels("Report_uiwindow").First(l => l.name == "common_pos" && l.gameObject.activeInHierarchy).text);
                // The five resource labels are compared as one sequence, so each value must be in
                // its place. Label also reads inactive labels.
                Assert.Equal(new[] { "1.2K", "3K", "2.5K", "-", "-" },
                    new[] { "gold_lb", "food_lb", "wood_lb", "rock_lb", "roal_lb" }.Select(n => Label("Report_uiwindow", n)));
                MsgManager.Broadcast(MsgHelper.Action("Report", "action_battle_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("ReportDetail_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // each side's troops, the player's own attack first: the attacker's 80 survivors of 100, the defender's
                // 20 of 60, and who killed how many
                List<UILabel> detail = AllLabels("ReportDetail_uiwindow").ToList();
                Assert.Equal(new[] { "Attacker: Aldric", "Defender: Bertram" }, detail.Where(l => l.name == "attkers_title_user").Select(l => l.text));
                Assert.Equal(new[] { "80", "20" }, detail.Where(l => l.name == "attacker_survived").Select(l => l.text));
                Assert.Equal("Swordsman", detail.First(l => l.name == "attacker_name").text);
                Assert.Equal(new[] { "40", "0", "20" }, detail.Where(l => l.name == "title_desc").Select(l => l.text));
                m_game.Close("ReportDetail");

                MsgManager.Broadcast(MsgHelper.Action("Report", "action_bonus_detail_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("ReportBonus_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // the bonus page of one's own report (not an alliance one): the normal page with its mail button,
                // and a bonus row pair for the one troop category the report's troop_buff holds
                Transform bonus = GameObject.Find("ReportBonus_uiwindow").transform;
                Assert.True(bonus.Find("report_bonus_page/normal_root/mail_btn").gameObject.activeInHierarchy);
                Assert.False(bonus.Find("report_bonus_page/alliance_root").gameObject.activeSelf);
                // shown as the page opens (within its list panel), the row marks where the sides' research bonuses differ
                // (attack 20 to 5, defence 0 to 15) and shows "-" where they are equal (life 10, the dragon, equipment and other bonuses)
                Transform row = bonus.GetComponentsInChildren<Transform>(false).SingleOrDefault(t => t.name == "report_bonus_detail_item" && Child(t, "attack_root") != null);
                Assert.NotNull(row);
                // The three roots are filtered to those whose first slot has an icon_status, so
                // attack and defence, which differ, are kept, and life, which is equal, drops out.
                Assert.Equal(new[] { "attack_root", "defense_root" }, new[] { "attack_root", "life_root", "defense_root" }
                    .Where(pos => Child(row, pos + "/0_slot_root/icon_status") != null));
                Assert.Equal("-", Child(row, "life_root/0_slot_root/lb_status/lb").GetComponent<UILabel>().text);
                // Slots 1 to 3 under each of the three roots must all read "-", nine labels in
                // all.
                Assert.All(new[] { "attack_root", "life_root", "defense_root" }, pos => Assert.Equal(new[] { "-", "-", "-" },
                    new[] { 1, 2, 3 }.Select(c => Child(row, pos + "/" + c + "_slot_root/lb_status/lb").GetComponent<UILabel>().text)));
                m_game.Close("ReportBonus");
                m_game.Close("Report");
                // opened, the report is read: the report page, opened again, counts no new one
                m_game.Close("Mail");
                m_game.Open("Mail");
                MsgManager.Broadcast(MsgHelper.Action("Mail", "action_report_tab_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.Labels("Mail_uiwindow").Any(l => l.name == "new_message_desc" && l.text == "New: 0" && l.gameObject.activeInHierarchy), 10f));
            }
            finally
            {
                m_game.Close("Mail");
                m_game.Server.PutTable("svr_report_total_list", saved);
                m_game.PutBack("svr_stat", Served("svr_stat"));
                // Reload runs after every table is restored; the next test's constructor then
                // waits for Main to settle after it.
                m_game.Reload();
            }
        }

        // Mail's report page in edit mode: all selected and deleted, the report leaves the list the server keeps and sends
        // back, and the page's counters follow
        [Fact]
        public void DeletingTheReportEmptiesTheReportPage()
        {
            JsonNode saved = m_game.Server.GetTable("svr_report_total_list");
            m_game.Open("Mail");
            try
            {
                MsgManager.Broadcast(MsgHelper.Action("Mail", "action_report_tab_btn"), new Hashtable());
                PlayerLoop.RunFrames(10);
                Assert.Equal(new[] { "[0][7001][0]report_list_item" }, Items("Mail_uiwindow", "report_list_item"));
                MsgManager.Broadcast(MsgHelper.Action("Mail", "action_report_edit_btn"), new Hashtable());
                // The select-all action needs no button entry, and three frames let it mark every
                // row before the delete is sent.
                MsgManager.Broadcast(MsgHelper.Action("Mail", "action_all_report_select_click_under"), new Hashtable());
                PlayerLoop.RunFrames(3);
                var sent = m_game.Requests("report_del", () => MsgManager.Broadcast(MsgHelper.Action("Mail", "action_report_delete_btn"), new Hashtable()));
                // Exactly one report_del went out, naming the single served report.
                Assert.Equal("1:7001", Assert.Single(sent)["key0"]);
                Assert.True(PlayerLoop.RunUntil(() => ReportModel.GetMainReportList().m_report_brief_list.Count == 0, 10f));
                Assert.True(PlayerLoop.RunUntil(() => Program.Labels("Mail_uiwindow").Any(l => l.name == "total_message_desc" && l.text == "Total: 0" && l.gameObject.activeInHierarchy), 10f));
                // With the row gone and the counters at zero, the page is empty; the reload in
                // finally brings the served report back.
                Assert.Empty(Items("Mail_uiwindow", "report_list_item"));
            }
            finally
            {
                m_game.Close("Mail");
                m_game.Server.PutTable("svr_report_total_list", saved);
                m_game.PutBack("svr_stat", Served("svr_stat"));
                m_game.Reload();
            }
        }
    

        [Fact]
        public void TappingAPlayerInTheChatOpensChatPop()
        {
            System.Text.Json.Nodes.JsonNode blacklist = m_game.Server.GetTable("svr_blacklist");
            m_game.Open("Chat", new Hashtable { { "status", 0 } });
            try
            {
                // Passing true finds the icon whether or not it is active, and the parent check
                // picks the other player's world line.
                Transform icon = GameObject.Find("Chat_uiwindow").GetComponentsInChildren<Transform>(true)
                    .First(t => t.name == "player_icon" && t.parent.name.Contains("world_chat_message_item") && t.parent.name.StartsWith("[1002]"));
                // the icon's click handler sends this (OnClickHandle: the window's action named after the button)
                MsgManager.Broadcast(MsgHelper.Action("Chat", "action_player_icon"), new Hashtable { { "button", icon } });
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("ChatPop_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // Bertram is in no alliance and not on the black list: the outsider's page with the block button
                Transform pop = GameObject.Find("ChatPop_uiwindow").transform;
                Transform outside = pop.GetComponentsInChildren<Transform>(true).First(t => t.name == "not_ally_status");
                Assert.True(outside.gameObject.activeSelf);
                // Every node with the name is checked for its own flag, so neither the ally page
                // nor the remove tab may be switched on anywhere in the pop.
                Assert.DoesNotContain(pop.GetComponentsInChildren<Transform>(true), t => t.name == "ally_status" && t.gameObject.activeSelf);
                Assert.True(outside.GetComponentsInChildren<Transform>(true).First(t => t.name == "add_block_tab_status").gameObject.activeSelf);
                Assert.DoesNotContain(outside.GetComponentsInChildren<Transform>(true), t => t.name == "remove_block_tab_status" && t.gameObject.activeSelf);
                // the block button closes the pop and asks first; the prompt's ok blocks Bertram. The window pool is full
                // (seven, as after a while of play), so the prompt's load removes the windows closed by then
                foreach (string other in new[] { "More", "Setting", "Lord", "Buff", "Mail" })
                {
                    // The loop stops as soon as the pool holds MAX_WINDOW_NUM windows. A window
                    // already pooled under its name plus WINDOW_END is skipped, so each open and
                    // close adds one pooled window. For example, with the pool two short and none
                    // of these pooled, More and Setting are added and the loop breaks at Lord.
                    if (WindowManager.s_window_pool.GetObjectSize() >= WindowManager.MAX_WINDOW_NUM)
                    {
                        break;
                    }
                    if (!WindowManager.s_window_pool.ContainsKey(other + WindowManager.WINDOW_END))
                    {
                        m_game.Open(other);
                        m_game.Close(other);
                    }
                }
                MsgManager.Broadcast(MsgHelper.Action("ChatPop", "action_add_block_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("PromptInfo_uiwindow"), 10f));
                PlayerLoop.RunFrames(10);
                // The prompt's right button confirms here. blackuser_add carries the uid in key0
                // and the name in key1.
                var blocked = m_game.Requests("blackuser_add", () => MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_right_btn"), new Hashtable()));
                Assert.Equal("1002", Assert.Single(blocked)["key0"]);
                Assert.Equal("Bertram", blocked[0]["key1"]);
                Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("ChatPop_uiwindow"), 10f));
            }
            finally
            {
                m_game.Close("PromptInfo");
                m_game.Close("ChatPop");
                m_game.Close("Chat");
                m_game.Server.PutTable("svr_blacklist", blacklist);
                // The saved black list goes back before the reload, so the block made here does
                // not reach the next test.
                m_game.Reload();
            }
        }

        // A tap on the report's position (its label holds the Form that sends it) opens the world map there.
        [Fact]
        public void AReportsPositionTappedOpensTheWorldMap()
        {
            JsonNode saved = m_game.Server.GetTable("svr_report_total_list");
            m_game.Open("Mail");
            try
            {
                MsgManager.Broadcast(MsgHelper.Action("Mail", "action_report_tab_btn"), new Hashtable());
                PlayerLoop.RunFrames(10);
                Assert.True(UICamera.Click(Item("Mail_uiwindow", "[7001][0]report_list_item").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Report_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                UILabel pos = Program.Labels("Report_uiwindow").First(l => l.name == "common_pos" && l.gameObject.activeInHierarchy);
                Assert.Equal("K:1 X:125 Y:260", pos.text);
                Assert.True(UICamera.Click(pos.gameObject));
                // The scene switch gets a longer limit than the window waits, and both the scene
                // name and its root object must be present.
                Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetCurScene() == "WorldMap" && GameObject.Find("WorldMap_scene") != null, 20f));
                Assert.False(Program.IsOpen("Error_uiwindow"));
            }
            finally
            {
                m_game.Close("Error");
                m_game.Close("Report");
                m_game.Close("Mail");
                // The main scene comes back first, then comes a wait for Main to open and Cloud to
                // close, then 60 frames, and only then are the tables restored.
                MdUtil.SwitchToMainScene();
                PlayerLoop.RunUntil(() => SceneManager.GetCurScene() == "FreeMap" && Program.IsOpen("Main_uiwindow") && !Program.IsOpen("Cloud_uiwindow"), 20f);
                PlayerLoop.RunFrames(60);
                m_game.Server.PutTable("svr_report_total_list", saved);
                m_game.PutBack("svr_stat", Served("svr_stat"));
            }
        }

        // ReportDetail shows each side's title beside its kill counts (the status tabs stand under a parent of their
        // own), and the defender's row within the list's panel.
        [Fact]
        public void ReportDetailShowsBothSidesTitlesAndTroops()
        {
            JsonNode saved = m_game.Server.GetTable("svr_report_total_list");
            m_game.Open("Mail");
            try
            {
                MsgManager.Broadcast(MsgHelper.Action("Mail", "action_report_tab_btn"), new Hashtable());
                PlayerLoop.RunFrames(10);
                Assert.True(UICamera.Click(Item("Mail_uiwindow", "[7001][0]report_list_item").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Report_uiwindow"), 10f));
                MsgManager.Broadcast(MsgHelper.Action("Report", "action_battle_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("ReportDetail_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // Only active labels are kept here, so unlike the report test's AllLabels check,
                // this proves the titles, survivor counts and kill counts are on screen.
                List<UILabel> shown = AllLabels("ReportDetail_uiwindow").Where(l => l.gameObject.activeInHierarchy).ToList();
                Assert.Equal(new[] { "Attacker: Aldric", "Defender: Bertram" }, shown.Where(l => l.name == "attkers_title_user").Select(l => l.text));
                Assert.Equal(new[] { "80", "20" }, shown.Where(l => l.name == "attacker_survived").Select(l => l.text));
                Assert.Equal(new[] { "40", "0", "20" }, shown.Where(l => l.name == "title_desc").Select(l => l.text));
            }
            finally
            {
                m_game.Close("ReportDetail");
                m_game.Close("Report");
                m_game.Close("Mail");
                m_game.Server.PutTable("svr_report_total_list", saved);
                m_game.PutBack("svr_stat", Served("svr_stat"));
            }
        }

        // As a member of Crown Guard (joined from its details), the served report shared from Report (its share button's action),
        // with Report and Mail closed again
        void ShareTheReportInCrownGuard()
        {
            // The alliance is joined before the share, and the share is posted to the server's
            // group_list, whose single line the wait below checks.
            m_game.JoinCrownGuard();
            m_game.Close("Alliance");
            m_game.Open("Mail");
            MsgManager.Broadcast(MsgHelper.Action("Mail", "action_report_tab_btn"), new Hashtable());
            PlayerLoop.RunFrames(10);
            Assert.True(UICamera.Click(Item("Mail_uiwindow", "[7001][0]report_list_item").gameObject));
            Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Report_uiwindow"), 10f));
            MsgManager.Broadcast(MsgHelper.Action("Report", "action_share_btn"), new Hashtable());
            Assert.True(PlayerLoop.RunUntil(() => m_game.Server.GetTable("svr_chat")["group_list"].AsArray().Count == 1, 10f));
            m_game.Close("Report");
            m_game.Close("Mail");
        }

        // Chat's alliance tab (as Main's alliance chat button opens it) lists the shared report as a row (sender, report,
        // alliance), whose tap asks for that report (op_report_get) and opens Report on it
        void TapTheSharedReportsRow(string row, string report)
        {
            m_game.Open("Chat", new Hashtable { { "status", (int)MainScene.world_map } });
            // row is a name prefix, for example "[1001][Aldric][7001][7001]" for the player's own
            // report.
            Assert.True(PlayerLoop.RunUntil(() => Items("Chat_uiwindow", "report_chat_message_item").Any(n => n.StartsWith(row)), 10f));
            // The first report row is clicked inside Requests, so exactly one op_report_get must
            // go out, with key0 naming the report.
            var asked = m_game.Requests("op_report_get", () => UICamera.Click(Item("Chat_uiwindow", "report_chat_message_item").gameObject));
            Assert.Equal(report, Assert.Single(asked)["key0"]);
            Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Report_uiwindow"), 10f));
            PlayerLoop.RunFrames(5);
        }

        /// <summary>
        /// Undoes a share in one place, and the tests call it from finally so it runs even after a
        /// failed step. It closes every window a share test may leave open and leaves the alliance.
        /// It then restores the members, chat and report tables from the served files and reloads.
        /// </summary>
        void PutBackTheShare()
        {
            m_game.Close("Report");
            m_game.Close("Chat");
            m_game.Close("Mail");
            m_game.LeaveTheAlliance();
            foreach (string table in new[] { "al_members", "svr_chat", "svr_report_total_list", "svr_report_info" })
            {
                m_game.Server.PutTable(table, Served(table));
            }
            m_game.PutBack("svr_stat", Served("svr_stat"));
            m_game.Reload();
        }

        // A report shared in an alliance goes on the alliance's channel (type 1: the group list) and Chat's alliance tab
        // (as Main's alliance chat button opens it) lists it as a report row (sender, report, alliance), whose tap asks for
        // that report (op_report_get) and opens Report on it
        [Fact]
        public void AReportSharedInAnAllianceIsListedOnChatsAllianceTabAndItsRowOpensReport()
        {
            try
            {
                ShareTheReportInCrownGuard();
                JsonArray line = m_game.Server.GetTable("svr_chat")["group_list"][0].AsArray();
                // Fields 1, 12, 13 and 6 of the posted line are read with ToString and compared as
                // strings in that order.
                Assert.Equal(new[] { "1001", "1", "7001", "7001" }, new[] { 1, 12, 13, 6 }.Select(i => line[i].ToString()));
                TapTheSharedReportsRow("[1001][Aldric][7001][7001]", "7001");
                // 7001 is shown with a group separator, as "7,001".
                Assert.Equal("Report ID: 7,001", Label("Report_uiwindow", "detail_report_id_lb"));
                Assert.Equal("Bertram", Label("Report_uiwindow", "defender_name"));
            }
            finally
            {
                PutBackTheShare();
            }
        }

        // An alliance's report (Iron Wolves' 6001, Corliss's, from AllianceReports' row) shared from Report: its row on Chat's
        // alliance tab asks for it (op_report_get), served from the alliance's reports, and opens Report on it
        [Fact]
        public void AnAllianceReportSharedToChatOpensReportFromItsRow()
        {
            try
            {
                m_game.JoinTheFirstRecommendedAlliance();
                MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_alliance_report_list_item"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AllianceReports_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // The row [0] is the first alliance report, the one the share below posts.
                Assert.True(UICamera.Click(Item("AllianceReports_uiwindow", "[0]alliance_report_list_item").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Report_uiwindow"), 10f));
                MsgManager.Broadcast(MsgHelper.Action("Report", "action_share_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => m_game.Server.GetTable("svr_chat")["group_list"].AsArray().Count == 1, 10f));
                m_game.Close("Report");
                m_game.Close("AllianceReports");
                m_game.Close("Alliance");
                // This time the row name carries 6001 and 3001, where the player's own share
                // carried 7001 twice.
                TapTheSharedReportsRow("[1001][Aldric][6001][3001]", "6001");
                Assert.Equal("Report ID: 6,001", Label("Report_uiwindow", "detail_report_id_lb"));
            }
            finally
            {
                m_game.Close("AllianceReports");
                m_game.Close("Alliance");
                PutBackTheShare();
            }
        }

        // The chat server answers a poll with the lines after the ticks it names (atime): the player's own lines, skipped once
        // by their send time when they come back, show once on the alliance tab after several polls (the shared report, a line)
        [Fact]
        public void ThePlayersOwnAllianceLinesShowOnceAfterSeveralPolls()
        {
            try
            {
                ShareTheReportInCrownGuard();
                GameObject window = m_game.Open("Chat", new Hashtable { { "status", (int)MainScene.world_map } });
                // The text goes into the world_input UIInput and the send button is clicked, the
                // way a player sends, rather than through an action broadcast.
                window.GetComponentsInChildren<UIInput>().First(i => i.name == "world_input").value = "Hail, guards";
                Assert.True(UICamera.Click(Item("Chat_uiwindow", "world_send_btn").gameObject));
                // Four intervals of loop time leave room for at least three polls, and only
                // requests whose cmd is "2" are counted.
                var polls = m_game.Requests("chat", () => PlayerLoop.Run(4 * Const.CHAT_MIN_INTERVAL));
                Assert.True(polls.Count(r => r["cmd"] == "2") >= 3);
                // Single fails if the report row, or the typed line, shows up more than once after
                // the polls bring them back.
                Assert.Single(Items("Chat_uiwindow", "report_chat_message_item"));
                Assert.Single(Program.Labels("Chat_uiwindow"), l => l.name == "msg_desc" && l.text.Contains("Hail, guards"));
            }
            finally
            {
                PutBackTheShare();
            }
        }

        // An alliance-assistance line shared by Bertram (share type 1 in the served line) lists as a share row named
        // [type][uid][name]; a tap on its player icon opens ChatPop on Bertram, whose whisper puts his name in the input
        [Fact]
        public void TappingThePlayerOfASharedAssistanceLineOpensChatPopOnHim()
        {
            try
            {
                m_game.JoinCrownGuard();
                m_game.Close("Alliance");
                // A fresh copy of the served chat, with one extra group line, is put on the
                // server. PutBackTheShare restores the served file afterwards.
                JsonNode chat = Served("svr_chat");
                chat["group_list"].AsArray().Add(JsonNode.Parse(
                    "[1796920000000001, 1002, \"Bertram\", \"Help me!\", \"Crown Guard\", \"\", 7001, 0, \"\", 1, 2, 0, 0, 0, 1, \"\", \"\", 1796920000, \"\", 0]"));
                m_game.Server.PutTable("svr_chat", chat);
                m_game.Open("Chat", new Hashtable { { "status", (int)MainScene.world_map } });
                Assert.True(PlayerLoop.RunUntil(() => Items("Chat_uiwindow", "share_chat_message_item").Any(n => n.StartsWith("[1][1002][Bertram]")), 10f));
                Transform icon = GameObject.Find("Chat_uiwindow").GetComponentsInChildren<Transform>(true)
                    .First(t => t.name == "player_icon" && t.parent.name.EndsWith("share_chat_message_item"));
                // The share row's player icon is passed as the button, the same way the world
                // line's icon is in the ChatPop test above.
                MsgManager.Broadcast(MsgHelper.Action("Chat", "action_player_icon"), new Hashtable { { "button", icon } });
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("ChatPop_uiwindow"), 10f));
                MsgManager.Broadcast(MsgHelper.Action("ChatPop", "action_whisper_btn"), new Hashtable());
                PlayerLoop.RunFrames(5);
                // The input only has to contain the name, and it is searched among inactive inputs
                // too.
                Assert.Contains("Bertram", GameObject.Find("Chat_uiwindow").GetComponentsInChildren<UIInput>(true).First(i => i.name == "world_input").value);
            }
            finally
            {
                m_game.Close("ChatPop");
                PutBackTheShare();
            }
        }
    }
}
