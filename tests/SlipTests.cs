/*
 * Tests four narrow behaviours of the game through its test helpers: an interactive object's state
 * list after a disposable state, an answer button's fade, the language picker's opening state, and
 * the quest display's translation. Each test starts play in a language with Play.Start, arranges a
 * component by hand or through a found scene object, moves time with frames or seconds, and then
 * checks objects it finds by name.
 */
using System.Collections.Generic;
using Privatro.Brivinia.Start;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Privatro.Brivinia.Tests
{
    /// <summary>
    /// The plain slips that gave wrong results, each mended in place.
    /// </summary>
    public class SlipTests
    {
        [Fact]
        public void AfterADisposableStateTheNextTapPlaysTheStateAfterIt()
        {
            Play.Start("en");
            var fence = Play.Get<InteractiveObject>("Old Fence");
            // Only the first state is marked true. Two taps should leave two states and play
            // Chest, never Complete Quest: dropping the first state must not make the second tap
            // skip over the state after it.
            fence.states = new List<InteractiveObject.State>
            {
                new InteractiveObject.State("Tutorial_Fence_First", "Steps", true),
                new InteractiveObject.State("Tutorial_Fence_Second", "Chest", false),
                new InteractiveObject.State("Tutorial_Fence_Second", "Complete Quest", false),
            };
            // Paused, no dialogue opens and each tap only plays its state's sound.
            Manager.Use.pause = true;

            fence.Action();
            fence.Action();
            // One frame passes before the scene is searched for the created sound objects.
            Host.Frame();

            Assert.Equal(2, fence.states.Count);
            Assert.NotNull(Play.Get<AudioSource>("Chest (Sound Effect)"));
            Assert.DoesNotContain(Resources.FindObjectsOfTypeAll<AudioSource>(), s => s.name == "Complete Quest (Sound Effect)");
        }

        [Fact]
        public void AnAnswerButtonFadesInOverHalfASecondWithItsText()
        {
            Play.Start("en");
            // Dialogue shown at once, so only the answer button's own fade is measured.
            Options.Use.saveData.animatedDialogues = false;
            DialogueManager.StartDialogue("Tutorial", 0);
            var answer = Play.Get<DialogueButton>("Answer 1");

            // A quarter second into the half-second fade gives alpha 0.25 / 0.5 = 0.5 on both the
            // button image and its text. The flag is still set midway and cleared after the second
            // quarter.
            Play.Seconds(0.25f);
            Assert.Equal(0.5f, answer.GetComponent<Image>().color.a, 2);
            Assert.Equal(0.5f, answer.text.color.a, 2);
            Assert.True(answer.animate);

            Play.Seconds(0.25f);
            Assert.False(answer.animate);
        }

        [Fact]
        public void ThePickerOpensOnTheSavedLanguage()
        {
            Play.Start("ru");

            Play.Get<GameObject>("Language Window").SetActive(true);
            Host.Frame();

            // With ru saved, the picker should show Русский, leave the saved value unchanged, and
            // offer only Previous.
            Assert.Equal("Русский", Play.Text("Language Label"));
            Assert.Equal("ru", Options.Use.saveData.currentLanguage);
            Assert.False(Play.Get<Button>("Next Language").interactable);
            Assert.True(Play.Get<Button>("Previous Language").interactable);
        }

        [Fact]
        public void TheQuestDisplayShowsTheTranslatedQuestAndTask()
        {
            Play.Start("en");
            var display = new GameObject("Quest Display").AddComponent<QuestManagerUI>();
            // SceneZero.Set fills the display's two text fields, named by field name, with fresh
            // Text objects that Play.Text then finds by object name.
            SceneZero.Set(display, ("m_questText", new GameObject("Quest").AddComponent<Text>()), ("m_taskText", new GameObject("Task").AddComponent<Text>()));

            // Both keys are expected to reach the texts translated, as The Map and Fresh Air.
            QuestManagerUI.Use.SetNewStatus("Quest_Map", "Quest_Fresh_Air");

            Assert.Equal("The Map", Play.Text("Quest"));
            Assert.Equal("Fresh Air", Play.Text("Task"));
        }
    }
}
