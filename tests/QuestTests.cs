/*
 * Builds each quest component by reflection on top of scene 0 and drives it with SetQuestStatus,
 * Play.Seconds and taps. At set times it checks dialogue nodes, character lists, location
 * triggers, messages and camera access. Start gives every serialized private field of a quest a
 * fresh object named after that field, and it swaps the Manager's three locations for new ones, so
 * triggers read as field names. s_quest holds the last quest built, and F, Skin and OnLoad read
 * that quest's fields. The tutorial test instead walks the objects scene 0 already holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using Privatro.Brivinia.Start;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Privatro.Brivinia.Tests
{
    /// <summary>
    /// The quests' steps, each quest built beside scene 0.
    /// </summary>
    public class QuestTests
    {
        /// <summary>
        /// The last quest component Start built. When several quests are built, only the last one's
        /// fields can be read through F.
        /// </summary>
        private static object s_quest;

        /// <summary>
        /// Read on each access, so it follows the Manager that is current after a scene reload.
        /// </summary>
        private static CameraController Cam => Manager.Use.gameCamera;

        // Each field gets a new object: inactive, with on-load lists of two entries.
        private static void Start(params Type[] quests)
        {
            Play.Start("en", extra: () =>
            {
                // Found by search, because this builder runs before the scene's objects wake.
                var manager = Resources.FindObjectsOfTypeAll<Manager>()[0];
                // The three locations are named after the Manager fields, which is why Triggers
                // shows strings such as "daltonRanch FreshAir 36".
                foreach (var name in new[] { "basement", "daltonRanch", "lounge" }) typeof(Manager).GetField(name).SetValue(manager, New(typeof(Location), name));
                foreach (var type in quests)
                {
                    s_quest = new GameObject(type.Name).AddComponent(type);
                    // Only private fields that are marked SerializeField and declared on the quest
                    // type itself get an object. Each object is named after its field.
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(f => f.IsDefined(typeof(SerializeField)))) field.SetValue(s_quest, New(field.FieldType, field.Name));
                }
            });
            // Dialogue lines then appear whole at once, so Said can compare the text right after a
            // step.
            Options.Use.saveData.animatedDialogues = false;
        }

        /// <summary>
        /// Locations and Transitions come from SceneZero's own builders. A Transitions object gets
        /// a target location named after it plus " End". Every other type is a component on a new
        /// inactive object.
        /// </summary>
        private static object New(Type type, string name)
        {
            if (type == typeof(Location)) return Scene<Location>("MakeLocation", name, 20f, true);
            if (type == typeof(Transitions)) return Scene<Transitions>("MakeTransitions", new GameObject(name), New(typeof(Location), name + " End"), null);
            var gameObject = new GameObject(name);
            gameObject.SetActive(false);
            if (type == typeof(GameObject)) return gameObject;
            var component = gameObject.AddComponent(type);
            // A skin with an Animator lets Skin read animation flags. The empty list avoids a null
            // list of skins.
            if (component is Character character) (character.currentSkin, character.skins) = (new GameObject(name + " Skin", typeof(Animator)), new List<Character.Skin>());
            // Two default entries give every character list a known starting size. Tests then see
            // 3 after a character is added and 1 after one is removed.
            if (component is Characters characters) characters.charactersOnLoad = new List<Characters.CharactersOnLoad> { default, default };
            return component;
        }

        /// <summary>
        /// Calls a private static builder on SceneZero by name and casts its result.
        /// </summary>
        private static T Scene<T>(string method, params object[] args) => (T)typeof(SceneZero).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);

        private static T F<T>(string field) => Play.Field<T>(s_quest, field);

        private static bool Skin(string field, string animation) => F<Character>(field).currentSkin.GetComponent<Animator>().GetBool(animation);

        private static List<Characters.CharactersOnLoad> OnLoad(string field) => F<Characters>(field).charactersOnLoad;

        /// <summary>
        /// Counts a message whether it is still queued or already moved into a shown block.
        /// </summary>
        private static bool Shown(string message) => Play.Messages().Concat(Resources.FindObjectsOfTypeAll<MessageBlock>().Select(b => b.message)).Contains(message);

        private static string[] Triggers() => Manager.Use.locationTriggers.Select(t => $"{t.location.name} {t.questName} {t.value}").ToArray();

        private static void Said(string file, int node)
        {
            // The node number becomes the JSON property name, so Said("Ricardo", 2) reads property
            // "2" of the Ricardo file and compares its translated key with the text on screen.
            var key = JsonDocument.Parse(Resources.Load<TextAsset>("Dialogues/" + file).text).RootElement.GetProperty(node + "").GetProperty("text").GetString();
            Assert.Equal(Localization.Use.Translate("Dialogues", key), Play.Text("Dialogue Text"));
        }

        private static void Go(Location location)
        {
            // A throwaway transition to the target location, then one second for the move and its
            // fade to finish.
            Scene<Transitions>("MakeTransitions", new GameObject("Exit"), location, null).Transition();
            Play.Seconds(1);
        }

        [Fact]
        public void TheManagerSetsQuestsByExactNameAndReplaysStepsWithoutOpenings()
        {
            Start(typeof(QuestAftermath), typeof(QuestMap), typeof(QuestFreshAir));
            var names = new[] { "Map", "Aftermath", "TutorialIntroduction", "FreshAir", "Nobody" };
            // "TutorialIntroduction" has no quest built here, so it refers to the one scene 0
            // holds. "Nobody" matches no quest.
            foreach (var (name, step) in names.Zip(new[] { 9, 4, 3, 10, 1 })) QuestManager.SetQuestStatus(name, step);
            // Map set to step 9 reads back 0, and the unknown name reads 0. The other quests keep
            // the step they were given.
            Assert.Equal(new[] { 0, 4, 3, 10, 0 }, names.Select(QuestManager.GetCurrentValue));
            Assert.Equal(new[] { "You received the map", "Quest started: Fresh Air" }, Play.Messages());

            // Lets the shown messages run out before the clear, so the empty check below sees only
            // what the replay raised.
            Play.Seconds(2.1f);
            MessageArray.messages.Clear();
            // The step lists replay as on a load: Aftermath ends on -1 and FreshAir on 11, while
            // the tutorial stays at 3 after the list with 5.
            foreach (var (name, steps) in names.Skip(1).Zip(new[] { new[] { 0, 1, 2, 3, -1 }, new[] { 5 }, new[] { 10, 11 }, new[] { 5 } })) QuestManager.SetQuestStatusOnLoad(name, steps);
            Assert.Equal(new[] { -1, 3, 11 }, names.Skip(1).Take(3).Select(QuestManager.GetCurrentValue));
            // A replay opens no dialogue, sets no dialogue file on the transition and leaves the
            // screen clear.
            Assert.Equal(("", false, true), (F<Transitions>("m_fromBasementToLounge").dialogueFile, DialogueManager.isActive, Fader.screenClear));
            Assert.Empty(Play.Messages());
            // Aftermath's world changes come back at once: Jane stays in the lounge, Jane's trigger ends.
            var aftermath = QuestAftermath.Use;
            Assert.Equal((Play.Field<Character>(aftermath, "m_jane"), 10), (Play.Field<Characters>(aftermath, "m_loungeCharacters").charactersOnLoad[1].character, Play.Field<DialogueTrigger>(aftermath, "m_janeDialogue").node));
        }

        [Fact]
        public void TheBasementDarknessFadesAStepAFrameThenRicardoSpeaksAndEmmettIsUntied()
        {
            Start(typeof(QuestFreshAir));
            var darkness = F<SpriteRenderer>("m_basementDarkness");
            QuestFreshAir.Use.SetQuestStatus(1);
            Host.Frame();
            // The fade starts at once: one frame takes alpha to 253/255.
            Assert.Equal(253 / 255f, darkness.color.a, 4);
            Play.Seconds(4);
            Assert.Equal(13 / 255f, darkness.color.a, 4);
            // After four seconds the quest is still on step 1 with no interaction. The dialogue
            // and step 2 follow 0.3 s later.
            Assert.False(QuestFreshAir.questValue != 1 || Cam.accessToInteractive);
            Play.Seconds(0.3f);
            Assert.Equal(2, QuestFreshAir.questValue);
            Said("Ricardo", 2);
            Assert.True(Cam.accessToInteractive);

            QuestFreshAir.Use.SetQuestStatus(20);
            Play.Seconds(1.1f);
            Said("Emmett", 4);
            Assert.True(F<GameObject>("m_bedroomChair").activeSelf && Skin("m_emmett", "idle"));
        }

        [Fact]
        public void EachClothingChoiceOpensTheRanchWhereSmokingEndsFreshAirWithOneMessage()
        {
            Start(typeof(QuestFreshAir));
            var (ranch, ui) = (F<Location>("m_fromLoungeToDaltonRancho"), Manager.Use.playerInterface.gameObject);
            QuestFreshAir.Use.SetQuestStatus(30);
            // Step 30 locks the ranch behind the cold message and moves the other dialogue trigger
            // to node 8.
            Assert.Equal(("Monologue_Northen_Plateau_Locked_Because_Cold", 8), (ranch.lockedMessageID, F<DialogueTrigger>("m_emmettDialogue").node));
            foreach (var choice in new[] { 32, 33, 34 })
            {
                // Triggers and the lock are reset on each pass, so every choice is shown alone to
                // reach 35, unlock the ranch and add exactly one trigger.
                Manager.Use.locationTriggers.Clear();
                Assert.False(ranch.unlocked);
                QuestFreshAir.Use.SetQuestStatus(choice);
                Assert.True(QuestFreshAir.questValue == 35 && ranch.unlocked);
                Assert.Equal(new[] { "daltonRanch FreshAir 36" }, Triggers());
                ranch.unlocked = false;
            }
            Assert.False(F<Button>("m_shelfQuestTrigger").interactable);

            // Arriving fires the trigger: the step becomes 36, and a new trigger waits in the
            // lounge for Aftermath 0.
            Go(Manager.Use.daltonRanch);
            Assert.Equal(36, QuestFreshAir.questValue);
            Said("Ricardo", 8);
            Assert.Equal(new[] { "lounge Aftermath 0" }, Triggers());
            // The bedroom list drops from two entries to one, and the lounge list gets a third
            // entry.
            Assert.Single(OnLoad("m_bedroomCharacters"));
            Assert.Equal(F<Character>("m_emmett"), OnLoad("m_loungeCharacters")[2].character);

            // The interface is switched on first, so hiding it during the smoke can be seen.
            ui.SetActive(true);
            QuestFreshAir.Use.SetQuestStatus(37);
            Assert.Equal(new[] { "Quest completed: Fresh Air" }, Play.Messages());
            Assert.False(F<Button>("m_interactiveObjectKettle").interactable || Cam.accessToMoveCamera);
            Play.Seconds(1.1f);
            Assert.True(!ui.activeSelf && Skin("m_ricardo", "smoking"));
            // At 1.1 + 4.8 = 5.9 s the step is still 37. By 6.1 s the quest has ended and gives
            // the interface and camera back.
            Play.Seconds(4.8f);
            Assert.Equal(37, QuestFreshAir.questValue);
            Play.Seconds(0.2f);
            Assert.Equal(-1, QuestFreshAir.questValue);
            Assert.True(ui.activeSelf && Cam.accessToMoveCamera && Cam.accessToInteractive);
            // The completion message has already gone from the queue and the blocks by the end.
            Assert.False(Shown("Quest completed: Fresh Air"));
        }

        [Fact]
        public void AftermathMovesJaneAndMarkusHalfwayThroughItsFadesAndEndsOnJanesWord()
        {
            Start(typeof(QuestAftermath));
            var (lounge, barn, jane, chair) = (OnLoad("m_loungeCharacters"), OnLoad("m_barnCharacters"), F<Character>("m_jane"), F<GameObject>("m_loungeChair"));
            chair.SetActive(true);
            QuestAftermath.Use.SetQuestStatus(0);
            Said("Emmett", 14);
            Assert.True(!chair.activeSelf && Skin("m_emmett", "set_idle_mug_sit"));

            QuestAftermath.Use.SetQuestStatus(1);
            // At 0.9 s the lounge list still has its two entries. By 1.1 s the third one has been
            // added, halfway through the fade.
            Play.Seconds(0.9f);
            Assert.Equal(2, lounge.Count);
            Play.Seconds(0.2f);
            Assert.Equal(jane, lounge[2].character);
            Said("Emmett", 26);
            QuestAftermath.Use.SetQuestStatus(2);
            Assert.Equal(new[] { "Quest started: Aftermath" }, Play.Messages());

            Play.Seconds(2);
            // The character moves into entry 1 of the lounge list at once, and the barn exit
            // unlocks with it.
            QuestAftermath.Use.SetQuestStatus(3);
            Assert.True(lounge[1].character == jane && F<Location>("m_fromBarnToDaltonRancho").unlocked);
            Play.Seconds(0.9f);
            // The barn list loses an entry between 0.9 and 1.1 s, and the bedroom list gains a
            // third.
            Assert.Equal(2, barn.Count);
            Play.Seconds(0.2f);
            Assert.Single(barn);
            Assert.Equal(F<Character>("m_emmett"), OnLoad("m_bedroomCharacters")[2].character);
            Said("Ricardo", 9);

            // The final step shows its own dialogue, leaves the trigger on node 10 and queues the
            // completion message.
            QuestAftermath.Use.SetQuestStatus(-1);
            Said("Jane", 10);
            Assert.Equal((-1, 10), (QuestAftermath.questValue, F<DialogueTrigger>("m_janeDialogue").node));
            Assert.Equal(new[] { "Quest completed: Aftermath" }, Play.Messages());
        }

        [Fact]
        public void TheMapReusesTheChestTriggerCompletesAtTwoSecondsAndStagesTheRanchAtSeven()
        {
            Start(typeof(QuestMap));
            var (ranch, chest) = (Manager.Use.daltonRanch, F<QuestTrigger>("m_chestQT"));
            var onRanch = ranch.graphics.GetComponent<Characters>();
            // Points the quest at the Manager's ranch and its Characters list, so the staging
            // below changes the ranch that Go reaches.
            SceneZero.Set(QuestMap.Use, ("m_daltonRanch", ranch), ("m_daltonRanchoCharacters", onRanch));
            // The chest trigger is given the Map quest name, so its Action drives this quest.
            chest.m_questName = "Map";
            QuestMap.Use.SetQuestStatus(2);
            Assert.Equal(new[] { "Quest started: The Map" }, Play.Messages());
            QuestMap.Use.SetQuestStatus(5);
            Said("Ricardo", 11);
            Assert.Single(OnLoad("m_bedroomCharacters"));
            Assert.Equal(F<Character>("m_emmett"), OnLoad("m_loungeCharacters")[2].character);
            QuestMap.Use.SetQuestStatus(7);
            Assert.Equal("Chest", F<SoundManagerComponentUI>("m_chestQTSound").m_soundName);
            chest.Action();
            Assert.Equal(8, QuestMap.questValue);
            Said("Ricardo", 12);
            Assert.Contains("You took the map", Play.Messages());

            MessageArray.messages.Clear();
            QuestMap.Use.SetQuestStatus(10);
            Assert.Equal(new[] { "You took the map after watching an ad" }, Play.Messages());
            // The completion shows between 1.9 and 2.1 s after step 10.
            Play.Seconds(1.9f);
            Assert.False(Shown("Quest completed: The Map"));
            Play.Seconds(0.2f);
            Assert.True(Shown("Quest completed: The Map"));
            // The ranch trigger is added between 6.9 and 7.1 s, and the ranch's characters are
            // then replaced with the two listed.
            Play.Seconds(4.8f);
            Assert.Empty(Triggers());
            Play.Seconds(0.2f);
            Assert.Equal(new[] { "daltonRanch Map 11" }, Triggers());
            Assert.Equal(new[] { F<Character>("m_ricardo"), F<Character>("m_markus") }, onRanch.charactersOnLoad.Select(c => c.character));
            // At 11.9 s interaction is still blocked. By 12.1 s the next dialogue is open.
            Play.Seconds(4.8f);
            Assert.False(Cam.accessToInteractive);
            Play.Seconds(0.2f);
            Said("Ricardo", 13);
            Go(ranch);
            Assert.Equal(11, QuestMap.questValue);
            Said("Markus", 5);
        }

        [Fact]
        public void RicardosHandsGoUpAt0375SecondsAndTheEndingRebuildsSceneZeroAt6Point5()
        {
            Start(typeof(QuestMap));
            var manager = Manager.Use;
            QuestMap.Use.SetQuestStatus(12);
            Assert.True(Skin("m_markus", "raise_weapon"));
            // At 0.36 s the hands are still down. The next frame passes the 0.375 s point and
            // raises them, with a vibration.
            Play.Seconds(0.36f);
            Assert.False(Skin("m_ricardo", "hands_up"));
            Host.Frame();
            Assert.True(Skin("m_ricardo", "hands_up"));
            Assert.Contains("Vibrate", Play.log);
            Play.Seconds(2.5f);
            Assert.False(DialogueManager.isActive);
            Play.Seconds(0.2f);
            Said("Markus", 13);

            QuestMap.Use.SetQuestStatus(13);
            // Step 13 sets the ending greeting on the transition and empties the lounge list.
            Assert.Equal("To_Be_Continued/To_Be_Continued_Message", F<Transitions>("m_fromDaltonRanchoToLounge").greeting);
            Assert.Empty(OnLoad("m_loungeCharacters"));
            // At 6.4 s the same Manager is still current. By 6.6 s scene 0 has been rebuilt with a
            // new one.
            Play.Seconds(6.4f);
            Assert.Same(manager, Manager.Use);
            Play.Seconds(0.2f);
            Assert.NotSame(manager, Manager.Use);
        }

        [Fact]
        public void TheTutorialTakesThePlayerToTheBarnAndBackToTheMenuButton()
        {
            // Uses the tutorial objects scene 0 already holds instead of quests built by Start.
            Play.Start("en");
            var (ricardo, talk, toBarn, menu) = (Play.Get<Character>("Ricardo").transform, Play.Get<Button>("Talk To Ricardo"), Play.Get<GameObject>("To Barn"), Play.Get<GameObject>("Menu Button"));
            void Is(int step) => Assert.Equal(step, QuestTutorialIntroduction.questValue);
            void Answer(int step)
            {
                Play.Answer();
                Is(step);
            }

            // The start's fade ends first.
            Play.Seconds(1.5f);
            Play.Tap("Tutorial Episode");
            // Eight seconds for the episode to open and its first line to appear. Until then, the
            // menu, talking and interaction stay off.
            Play.Seconds(8);
            Is(0);
            Assert.False(menu.activeSelf || talk.interactable || Cam.accessToInteractive);
            Answer(1);
            Assert.False(toBarn.activeSelf || Cam.accessToMoveCamera);
            Answer(2);
            Answer(3);
            Assert.True(Cam.accessToMoveCamera && Cam.accessToInteractive);

            Play.Tap("Tutorial Quest Trigger");
            Is(4);
            Assert.True(talk.interactable && !Play.Get<GameObject>("Tutorial Quest Trigger").activeSelf);
            Answer(5);
            Play.Tap("Talk To Ricardo");
            Answer(6);
            // The last answer adds a trigger on the barn location for step 7. A second later the
            // character has shrunk to zero and interaction is back.
            Assert.Equal(new[] { "Introduction Tutorial Barn TutorialIntroduction 7" }, Triggers());
            Play.Seconds(1);
            Assert.True(ricardo.localScale == Vector3.zero && Cam.accessToInteractive);

            Play.Tap("To Barn");
            Play.Seconds(3);
            Is(7);
            // Reaching the barn fires and removes the trigger and places the character there.
            Assert.True(ricardo.position == new Vector3(0.5f, 0.1f) && Triggers().Length == 0);
            Answer(8);
            Play.Seconds(1);
            Assert.True(ricardo.localScale == Vector3.zero && talk.GetComponent<DialogueTrigger>().node == 10);

            Play.Tap("Interface Exit");
            Play.Seconds(3);
            Is(9);
            // Leaving through the interface exit moves to step 9, shows the menu button again and
            // returns the character to the first room.
            Assert.True(menu.activeSelf && ricardo.position == new Vector3(-1.67f, 0.132f));
            Answer(10);
            Assert.False(talk.interactable || toBarn.activeSelf || !Cam.accessToMoveCamera);
        }
    }
}
