/*
 * Checks that windows show served texts rather than raw label keys or the generic error text, and
 * that prompts read as their callers need. Param builds the Hashtable a window is opened with,
 * RawTexts lists shown labels that look unresolved, and Shown lists the shown texts of labels with
 * a given name. ChatPopsPrompt goes from the world chat through ChatPop to the prompt that a
 * ChatPop action raises. Each fact opens windows as their callers do, lets frames pass before
 * reading, and closes everything in finally blocks, reloading or waiting for Main where a step can
 * leave it elsewhere.
 */
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using GamePlayer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The texts the windows show come from the served doc_label, doc_err_info and doc_buff_info: a label id with no text
    // shows as "labelNNNN", an error code with none as doc_err_info's 1000 ("Something went wrong.").
    [Collection("Game")]
    public class TextsTests
    {
        readonly GameFixture m_game;

        public TextsTests(GameFixture game)
        {
            m_game = game;
        }

        /// <summary>
        /// Pairs the arguments as key, value. Param("building_pos", 1, "function_idx", 1) gives two
        /// entries. An odd count throws at pairs[i + 1], and a repeated key makes Hashtable.Add
        /// throw.
        /// </summary>
        static Hashtable Param(params object[] pairs)
        {
            Hashtable param = new Hashtable();
            for (int i = 0; i < pairs.Length; i += 2)
            {
                param.Add(pairs[i], pairs[i + 1]);
            }
            return param;
        }

        // the active labels of a window that show a raw label key or the unknown error's text
        static string[] RawTexts(string window)
        {
            // The regex matches "label" followed by digits anywhere in the text. Only active
            // labels with text are checked, and each hit is returned as "name: text" so a failure
            // names the label.
            return Program.Labels(window + WindowManager.WINDOW_END)
                .Where(l => l.gameObject.activeInHierarchy && l.text != null)
                .Where(l => Regex.IsMatch(l.text, @"label\d+") || l.text.Contains("Something went wrong."))
                .Select(l => l.name + ": " + l.text).ToArray();
        }

        [Fact]
        public void WindowsOfSeveralGroupsShowNoRawLabelKey()
        {
            // as their callers open them: the castle's and hotel's function buttons, Main's lord, quest and VIP buttons,
            // the mail menu, an empty building spot
            object[][] windows =
            {
                new object[] { "Castle", Param("building_pos", 1, "function_idx", 1) },
                new object[] { "Hotel", Param("building_pos", 23, "function_idx", 1) },
                new object[] { "CreateBuilding", Param("building_pos", 20) },
                new object[] { "Lord", new Hashtable() },
                new object[] { "Quest", new Hashtable() },
                new object[] { "VIP", new Hashtable() },
                new object[] { "Mail", new Hashtable() },
            };
            // Each window is opened and closed before the next one, so no two are ever open
            // together.
            foreach (object[] window in windows)
            {
                string name = (string)window[0];
                // A null from Open fails the fact before any text is read.
                Assert.NotNull(m_game.Open(name, (Hashtable)window[1]));
                try
                {
                    // Empty means no shown label in that window has a raw key or the unknown
                    // error's text.
                    Assert.Empty(RawTexts(name));
                }
                finally
                {
                    m_game.Close(name);
                }
            }
        }

        // Bounty's help button (as Main's bounty button opens it) opens HelpInfo on the served help of the bounty (doc_help 47)
        [Fact]
        public void BountyHelpButtonShowsTheServedHelp()
        {
            MsgManager.Broadcast(MsgHelper.Action("Main", "action_bounty_info_btn"), new Hashtable());
            // The wait is outside try, so if Bounty never opens the finally block does not run.
            Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Bounty_uiwindow"), 10f));
            try
            {
                GameObject window = GameObject.Find("Bounty" + WindowManager.WINDOW_END);
                // transform.Find looks only along the given path from the window's root.
                Assert.True(UICamera.Click(window.transform.Find("help_info_btn").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("HelpInfo_uiwindow"), 10f));
                // Exactly one active title may show, and it must read "Bounty".
                Assert.Equal(new[] { "Bounty" }, Program.Labels("HelpInfo_uiwindow")
                    .Where(l => l.name == "title" && l.gameObject.activeInHierarchy).Select(l => l.text));
            }
            finally
            {
                m_game.Close("HelpInfo");
                m_game.Close("Bounty");
            }
        }

        // Bertram's line in the world chat: a tap on his icon opens ChatPop, whose button (action) shows a prompt: its text
        string[] ChatPopsPrompt(string action)
        {
            // status 0 is the argument this fact opens Chat with; the row sought below is in the
            // world chat list.
            GameObject chat = m_game.Open("Chat", Param("status", 0));
            try
            {
                // The icon is taken from the world chat row whose name starts with "[1002]", the
                // sender's id in brackets.
                Transform icon = chat.GetComponentsInChildren<Transform>(true)
                    .First(t => t.name == "player_icon" && t.parent.name.Contains("world_chat_message_item") && t.parent.name.StartsWith("[1002]"));
                // The icon goes in as the "button" argument, as a tap on it would pass it.
                MsgManager.Broadcast(MsgHelper.Action("Chat", "action_player_icon"), Param("button", icon));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("ChatPop_uiwindow"), 10f));
                MsgManager.Broadcast(MsgHelper.Action("ChatPop", action), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Error_uiwindow"), 10f));
                // Shown copies the texts into an array before the finally block closes the
                // windows, so the caller still gets them.
                return Shown("Error", "normal_desc");
            }
            finally
            {
                m_game.Close("Error");
                m_game.Close("ChatPop");
                m_game.Close("Chat");
            }
        }

        /// <summary>
        /// Returns the texts of active labels with that name in the window, in hierarchy order. It
        /// is empty when none is shown.
        /// </summary>
        static string[] Shown(string window, string name)
        {
            return Program.Labels(window + WindowManager.WINDOW_END).Where(l => l.name == name && l.gameObject.activeInHierarchy).Select(l => l.text).ToArray();
        }

        // Texts read for what their callers do: Account's switch pop (as its switch button opens it) switches on its left
        // button; KnightDetail of the knight on a post (Lady Maren, as KnightHall's row opens it) says she is on it;
        // ChatPop's transport button for Bertram, in no alliance of the player's, says why it refuses
        [Fact]
        public void PromptsAndStatusesReadForWhatTheirCallersDo()
        {
            MsgManager.Broadcast(MsgHelper.Action("Account", "action_open"), new Hashtable());
            try
            {
                // Account loads its data after opening, so the wait also requires account_desc to
                // be shown, and allows fifteen seconds.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Account_uiwindow") && Shown("Account", "account_desc").Length > 0, 15f));
                MsgManager.Broadcast(MsgHelper.Action("Account", "action_change_account_btn"), new Hashtable());
                // The pop must have exactly two shown "lb" labels before they are read.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AccountPop_uiwindow") && Shown("AccountPop", "lb").Length == 2, 10f));
                // Each text is paired with its parent button's name and the pairs are sorted, so
                // hierarchy order does not matter.
                Assert.Equal(new[] { "left_btn Switch", "right_btn Cancel" }, Program.Labels("AccountPop_uiwindow")
                    .Where(l => l.name == "lb" && l.gameObject.activeInHierarchy).Select(l => l.transform.parent.name + " " + l.text).OrderBy(s => s));
            }
            finally
            {
                m_game.Close("AccountPop");
                m_game.Close("Account");
            }

            m_game.Open("KnightDetail", Param("knight_id", 1));
            try
            {
                // Exactly one status label may show.
                Assert.Equal(new[] { "Status: On a post" }, Shown("KnightDetail", "item_status_desc"));
            }
            finally
            {
                m_game.Close("KnightDetail");
            }

            // The prompt's text is taken while ChatPopsPrompt still has the windows open.
            Assert.Equal(new[] { "This player isn't in your alliance." }, ChatPopsPrompt("action_transport_btn"));
        }

        // Each prompt asks its own question: MailWrite closed with its text typed asks to leave it (on Leave), a message's
        // delete in MailDetail asks before deleting, TrainTroops' instant train asks to spend gems on the training
        [Fact]
        public void PromptsAskTheirOwnQuestion()
        {
            GameObject write = m_game.Open("MailWrite");
            try
            {
                // Typing text is what makes closing ask before leaving; the close is sent as a
                // broadcast.
                write.GetComponentsInChildren<UIInput>(true).First(i => i.name == "content_input").value = "hello";
                MsgManager.Broadcast(MsgHelper.Action("MailWrite", "action_close_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Error_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                Assert.Equal(new[] { "Your text will be lost. Leave anyway?" }, Shown("Error", "recommend_desc"));
                // The label under ok_btn gives the button's text.
                Assert.Equal(new[] { "Leave" }, Program.Labels("Error_uiwindow").Where(l => l.transform.parent.name == "ok_btn").Select(l => l.text));
            }
            finally
            {
                m_game.Close("Error");
                m_game.Close("MailWrite");
            }

            GameObject mail = m_game.Open("Mail");
            try
            {
                // Opens the first mail thread's row, whose name carries its ids in brackets.
                Assert.True(UICamera.Click(mail.GetComponentsInChildren<Transform>().First(t => t.name == "[0][5001][0]mail_list_item").gameObject));
                // The wait also needs the thread's second row in the detail window, as that row is
                // the one deleted below.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("MailDetail_uiwindow") && GameObject.Find("MailDetail_uiwindow").GetComponentsInChildren<Transform>().Any(t => t.name == "[0][5001][1]mail_list_item"), 10f));
                Transform message = GameObject.Find("MailDetail_uiwindow").GetComponentsInChildren<Transform>().First(t => t.name == "[0][5001][1]mail_list_item");
                // The row's own delete button goes in as "button", so the window knows which
                // message to delete.
                MsgManager.Broadcast(MsgHelper.Action("MailDetail", "action_item_delete_btn"), Param("button", message.Find("item_delete_btn")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Error_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                Assert.Equal(new[] { "Delete it? It cannot be recovered." }, Shown("Error", "recommend_desc"));
            }
            finally
            {
                m_game.Close("Error");
                m_game.Close("MailDetail");
                m_game.Close("Mail");
            }

            // Opens TrainTroops directly with troop 0 and status 0.
            GameObject train = m_game.Open("TrainTroops", Param("troop_id", 0, "cur_status", 0));
            try
            {
                // The instant button is reached through the lack-item status's path.
                Assert.True(UICamera.Click(train.transform.Find("train_troops_lack_item_status/instant_root/instant_train_btn").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("PromptInfo_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                Assert.Equal(new[] { "Spend gems to finish the training now?" }, Shown("PromptInfo", "info_desc"));
            }
            finally
            {
                m_game.Close("PromptInfo");
                m_game.Close("TrainTroops");
            }
        }

        [Fact]
        public void HelpButtonsShowTheirWindowsHelp()
        {
            // Each entry is a window, its help button's path from the window's root, and the title
            // HelpInfo must show.
            var windows = new[] { ("Lord", "skill_help_btn", "Ruler Skills"), ("Quest", "daily_help_btn", "Daily Quests"),
                ("ForgeCompose", "help_info_btn", "Compose"), ("ForgeScrollsStore", "help_info_btn", "Scroll Chests") };
            foreach (var (name, button, title) in windows)
            {
                // The window is opened with an empty argument table.
                GameObject window = m_game.Open(name, new Hashtable());
                try
                {
                    Assert.True(UICamera.Click(window.transform.Find(button).gameObject));
                    Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("HelpInfo_uiwindow"), 10f));
                    Assert.Equal(new[] { title }, Program.Labels("HelpInfo_uiwindow")
                        .Where(l => l.name == "title" && l.gameObject.activeInHierarchy).Select(l => l.text));
                }
                finally
                {
                    m_game.Close("HelpInfo");
                    m_game.Close(name);
                }
            }
        }

        // Prompts read for their callers: Edit closed after a pick-up asks to leave without the changes; Research's instant
        // research asks to spend gems on it; VIP's next-stage help tells how the next stage opens; Account's bind asks to
        // bind to the mail typed; ChatPop's reinforce with no march queue free (svr_buff 44 at 0) says they are all in use
        [Fact]
        public void PromptsReadForTheirCallers()
        {
            // Edit is reached from Main's edit button action.
            MsgManager.Broadcast(MsgHelper.Action("Main", "action_edit_btn"), new Hashtable());
            try
            {
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Edit_uiwindow"), 10f));
                // Twenty frames pass before and after picking up everything, to let Edit settle.
                PlayerLoop.RunFrames(20);
                // Picking up everything gives Edit changes to lose, which is why closing asks.
                MsgManager.Broadcast(MsgHelper.Action("Edit", "action_pick_up_all_btn"), new Hashtable());
                PlayerLoop.RunFrames(20);
                MsgManager.Broadcast(MsgHelper.Action("Edit", "action_close_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Error_uiwindow"), 10f));
                Assert.Equal(new[] { "Leave the editor? Your changes won't be kept." }, Shown("Error", "normal_desc"));
            }
            finally
            {
                m_game.Close("Error");
                // Edit is cancelled only if it is still open; the wait that follows allows twenty
                // seconds for Main to return.
                if (Program.IsOpen("Edit_uiwindow"))
                {
                    MsgManager.Broadcast(MsgHelper.Action("Edit", "action_edit_cancle"), new Hashtable());
                }
                m_game.WaitForMain(20f);
            }

            GameObject research = m_game.Open("Research");
            try
            {
                // The first research category opens its tech items, which the wait below needs
                // before one can be picked.
                Assert.True(UICamera.Click(research.GetComponentsInChildren<Transform>().First(t => t.name == "[1]research_list_item")));
                Assert.True(PlayerLoop.RunUntil(() => research.GetComponentsInChildren<Transform>().Any(t => t.name == "[0]tech_item"), 10f));
                Assert.True(UICamera.Click(research.GetComponentsInChildren<Transform>().First(t => t.name == "[0]tech_item")));
                // Ten frames let the pick reach the window before the instant button's action is
                // sent.
                PlayerLoop.RunFrames(10);
                MsgManager.Broadcast(MsgHelper.Action("Research", "action_research_instant_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("PromptInfo_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                Assert.Equal(new[] { "Spend gems to finish this research at once?" }, Shown("PromptInfo", "info_desc"));
            }
            finally
            {
                m_game.Close("PromptInfo");
                m_game.Close("Research");
            }

            m_game.Open("VIP");
            try
            {
                MsgManager.Broadcast(MsgHelper.Action("VIP", "action_vip_next_stage_help_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Error_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                Assert.Equal(new[] { "Reach the top VIP level of your stage to unlock the next stage and its higher levels." }, Shown("Error", "normal_desc"));
                // The prompt must offer a single OK button.
                Assert.Equal(new[] { "OK" }, Shown("Error", "center_btn"));
            }
            finally
            {
                m_game.Close("Error");
                m_game.Close("VIP");
            }

            MsgManager.Broadcast(MsgHelper.Action("Account", "action_open"), new Hashtable());
            try
            {
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Account_uiwindow") && Shown("Account", "account_desc").Length > 0, 15f));
                MsgManager.Broadcast(MsgHelper.Action("Account", "action_bind_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AccountInput_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                Transform form = GameObject.Find("AccountInput_uiwindow").transform.Find("binding_page");
                // The inputs are filled by setting their values directly.
                form.Find("binding_mail_input_root/mail_input").GetComponent<UIInput>().value = "aldric@example.com";
                form.Find("binding_password_input_root/password_input").GetComponent<UIInput>().value = "keep1234";
                // The bind button under can_binding_tab_status is used; the tap must open
                // AccountPop to ask before binding.
                Assert.True(UICamera.Click(form.Find("binding_tab_group/can_binding_tab_status/binding_btn").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AccountPop_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                Assert.Equal(new[] { "Bind your account to this email? You will sign in with it from now on." }, Shown("AccountPop", "chose_pop_desc"));
            }
            finally
            {
                m_game.Close("AccountPop");
                m_game.Close("AccountInput");
                m_game.Close("Account");
                // Waits for Main after the Account windows close.
                m_game.WaitForMain();
            }

            System.Text.Json.Nodes.JsonNode buff = m_game.Server.GetTable("svr_buff");
            // The edit is made on a deep copy, so the saved table can be put back unchanged.
            System.Text.Json.Nodes.JsonNode no_queue = buff.DeepClone();
            // Sets entry 44 of the copied buff table to zero.
            no_queue[44] = 0;
            m_game.PutBack("svr_buff", no_queue);
            try
            {
                Assert.Equal(new[] { "All your march queues are in use." }, ChatPopsPrompt("action_reinforce_btn"));
            }
            finally
            {
                // Puts the original buff table back even when the prompt check fails.
                m_game.PutBack("svr_buff", buff);
            }
        }

        // Account's change password: its pop says the password mail is sent
        [Fact]
        public void TheChangePasswordsPopSaysThePasswordMailIsSent()
        {
            MsgManager.Broadcast(MsgHelper.Action("Account", "action_open"), new Hashtable());
            try
            {
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Account_uiwindow") && Shown("Account", "account_desc").Length > 0, 15f));
                MsgManager.Broadcast(MsgHelper.Action("Account", "action_change_password_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AccountPop_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                Assert.Equal(new[] { "A password reset email has been sent. Please check your inbox." }, Shown("AccountPop", "tips_desc"));
            }
            finally
            {
                m_game.Close("AccountPop");
                m_game.Close("Account");
                m_game.WaitForMain();
            }
        }
    }
}
