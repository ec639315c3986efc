/*
 * Tests the game's flow end to end. Each test starts the game, or for the first-start test starts
 * it without a language. It then drives play with taps, dialogue answers and simulated seconds.
 * Finally it checks dialogue text, quest values, the current location, the camera, playing sounds,
 * translations and the language kept across a restart.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Privatro.Brivinia.Tests
{
    /// <summary>
    /// The parts the game was missing: dialogues, transitions, the sound button, the translations,
    /// and the start.
    /// </summary>
    public class GameTests
    {
        [Fact]
        public void AnAnswerShowsItsNextNodeAndTheLastClosesBeforeItsQuestStepOpensTheNextDialogue()
        {
            Play.Start("en");
            DialogueManager.StartDialogue("Test Chain", 0);
            Assert.True(DialogueManager.isActive);
            // The first answer button is not available at the moment the dialogue opens.
            Assert.False(Play.Get<Button>("Answer 1").isActiveAndEnabled);

            Play.Answer();
            // The next node's text is checked only after 3 s.
            Play.Seconds(3);
            Assert.Equal("Drag your finger across the screen to look around.", Play.Text("Dialogue Text"));
            Assert.False(Play.Get<Button>("Answer 2").isActiveAndEnabled);

            Play.Answer();
            // The answer that ends the chain sets the TutorialIntroduction step to 4, and a
            // dialogue is already active in the same call.
            Assert.Equal(4, QuestManager.GetCurrentValue("TutorialIntroduction"));
            Assert.True(DialogueManager.isActive);
            Play.Seconds(3);
            Assert.Equal("If you want to talk to me, just tap on me.", Play.Text("Dialogue Text"));

            Play.Answer();
            // The final answer closes both the dialogue state and its window.
            Assert.False(DialogueManager.isActive);
            Assert.False(Play.Get<GameObject>("Dialogue Window").activeSelf);
        }

        [Fact]
        public void AnUnlockedTransitionBringsTheCameraThereAndFiresItsTriggerOnce()
        {
            Play.Start("en");
            var barn = Manager.Use.introductionTutorialBarn;
            barn.cameraPosition = new Vector3(5f, 1f, -10f);
            // The trigger ties the barn to quest value 7.
            Manager.Use.locationTriggers.Add(new LocationTrigger(barn, "TutorialIntroduction", 7));

            Play.Get<Transitions>("To Barn").Transition();
            Play.Seconds(3);

            Assert.Equal(barn, Manager.Use.currentLocation);
            Assert.True(barn.graphics.activeSelf);
            Assert.False(Manager.Use.menu.graphics.activeSelf);
            // The barn is 20 wide and the screen about 17.8, so the camera stops near 1.11.
            Assert.Equal(1.11f, Manager.Use.gameCamera.transform.position.x, 2);
            Assert.Equal(7, QuestTutorialIntroduction.questValue);
            // The fired trigger is removed from the list, which keeps it from firing again.
            Assert.Empty(Manager.Use.locationTriggers);
        }

        [Fact]
        public void ALockedTransitionPlaysItsSoundAndTheMonologue()
        {
            Play.Start("en");
            var exit = Play.Get<Transitions>("To Barn");
            exit.unlocked = false;
            exit.lockedSound = Resources.Load<AudioClip>("Audio/Sounds/Steps");
            exit.lockedMessageID = "Monologue_Northen_Plateau_Locked_Because_Cold";

            exit.Transition();
            // The locked sound starts at once, before any time passes.
            Assert.True(Play.Get<AudioSource>("Steps (Sound Effect)").isPlaying);
            Play.Seconds(3);

            // A locked exit leaves the player at the menu.
            Assert.Equal(Manager.Use.menu, Manager.Use.currentLocation);
            Assert.Equal("It's too cold up north. I won't go without warm clothes.", Play.Text("Dialogue Text"));
        }

        [Fact]
        public void TheSoundButtonPlaysItsSound()
        {
            Play.Start("en");
            // The button is created after start, under the name that the tap looks up.
            var button = new GameObject("Chest Button").AddComponent<SoundManagerComponentUI>();
            button.m_soundName = "Chest";

            Play.Tap("Chest Button");

            var sound = Play.Get<AudioSource>("Chest (Sound Effect)");
            Assert.True(sound.isPlaying);
            Assert.Equal(1f, sound.clip.length);
        }

        [Fact]
        public void TranslationsLoadForTheLanguageAndAnUnknownKeyIsMissing()
        {
            Play.Start("ru");

            Assert.Equal("Рикардо", Localization.Use.Translate("Cowboys", "Ricardo"));
            // An unknown key returns the text Missing rather than failing.
            Assert.Equal("Missing", Localization.Use.Translate("Cowboys", "Nobody"));
        }

        [Fact]
        public void AFirstStartPicksTheLanguageAndTheNextGoesStraightToTheEpisodes()
        {
            // Starting with no language is treated as a first start, which opens the language
            // picker.
            Play.Start();
            Assert.True(Play.Get<GameObject>("Language Window").activeSelf);
            Assert.False(Play.Get<GameObject>("Episodes").activeSelf);

            Play.Tap("Next Language");
            // Moving once to the next language and confirming selects Russian, as the translation
            // check after the restart shows.
            Play.Tap("Confirm Language");
            Play.Seconds(2);
            Host.Quit();
            // Quitting and reloading scene 0 stands for a new launch; the chosen language must
            // survive it.
            Host.LoadScene(0);
            Host.Frame();

            Assert.False(Play.Get<GameObject>("Language Window").activeSelf);
            Assert.True(Play.Get<GameObject>("Episodes").activeSelf);
            Assert.Equal("Рикардо", Localization.Use.Translate("Cowboys", "Ricardo"));
        }
    }
}
