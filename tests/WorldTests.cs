/*
 * Drives the running game end to end: travel between locations, camera dragging, the fader, music,
 * ambient and effect sounds, pause and menu, characters and skins, and tappable objects. The
 * private helpers build on one another. Begin starts a saved English game and waits out its
 * opening fade, Arrive puts the camera on a location without a fade, and InTutorial combines them
 * and shows the player interface. Point, ToBarn, Sources and Track supply input, travel and sound
 * lookups by name. Tests move time with Play.Seconds and Host.Frame and assert at chosen points
 * inside fades and animations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privatro.Brivinia.Start;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Privatro.Brivinia.Tests
{
    /// <summary>
    /// The world: travel, the camera, fader, sound, interface, characters and tappable things.
    /// </summary>
    public class WorldTests
    {
        /// <summary>
        /// Howdy is the tutorial dialogue's first line, and Fix is the line the fence repeats once
        /// its states run out.
        /// </summary>
        private const string Howdy = "Howdy, partner! Welcome to the ranch.", Fix = "Someone should fix this fence before the cattle get out.";

        /// <summary>
        /// These shorthands are read again on every use, so after the scene is rebuilt Game and its
        /// locations refer to the new Manager.
        /// </summary>
        private static Manager Game => Manager.Use;

        private static Location Tutorial => Game.introductionTutorial;

        private static string Line => Play.Text("Dialogue Text");

        private static Location Barn => Game.introductionTutorialBarn;

        private static CameraController Camera => Game.gameCamera;

        private static float X => Camera.transform.position.x;

        // A saved start, run until the start's fade has cleared the screen.
        private static void Begin(Action extra = null)
        {
            // Extra runs before play begins, so a test can change the menu or the stored Options
            // prefs before they are read.
            Play.Start("en", true, extra);
            Play.Seconds(1.1f);
        }

        // The camera on the location as on the first load, with no fade.
        private static void Arrive(Location location)
        {
            // SelectLocation is a coroutine; the frame lets it run on the camera.
            Camera.StartCoroutine(Camera.SelectLocation(location));
            Host.Frame();
        }

        // In the tutorial with its interface, dialogues shown at once.
        private static void InTutorial()
        {
            Begin();
            Options.Use.saveData.animatedDialogues = false;
            Arrive(Tutorial);
            Play.Get<GameObject>("Player Interface").SetActive(true);
        }

        // The pointer pressed at screen x, or released, then a frame.
        private static void Point(float x, bool pressed = true)
        {
            // The x value is in screen pixels, and the drag tests take 960 as the centre of a
            // 1920-wide screen. The y value stays at mid-height.
            Host.SetPointer(pressed, new Vector3(x, 540));
            Host.Frame();
        }

        private static void ToBarn(string dialogueFile)
        {
            // The dialogue file is given as file/node, e.g. Tutorial/7. The four seconds cover the
            // fade out, the move and the fade in.
            var toBarn = Play.Get<Transitions>("To Barn");
            toBarn.dialogueFile = dialogueFile;
            toBarn.Transition();
            Play.Seconds(4);
        }

        /// <summary>
        /// FindObjectsOfTypeAll also returns inactive objects, so a muted or stopped source is
        /// still counted.
        /// </summary>
        private static AudioSource[] Sources(string name) => Resources.FindObjectsOfTypeAll<AudioSource>().Where(s => s.name == name).ToArray();

        /// <summary>
        /// Assert.Single fails on zero or on two tracks, so it also proves an old track of that
        /// kind is gone.
        /// </summary>
        private static AudioSource Track(string kind) => Assert.Single(Sources($"Silence ({kind} Track)"));

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TheEpisodeTypesOrShowsItsTitleCardThenOpensItsDialogueOnTheTutorial(bool animated)
        {
            Begin();
            Options.Use.saveData.animatedDialogues = animated;

            Play.Tap("Tutorial Episode");
            // At 2.1 s the title card is up. StartsWith takes the expected prefix first, so the
            // shown name must be a prefix of Introduction: typed partway when animated, and whole
            // at once when not.
            Play.Seconds(2.1f);
            Assert.Equal(Tutorial, Game.currentLocation);
            Assert.True(Play.Active("Title Card"));
            Assert.Equal("Episode 0", Play.Text("Episode Title"));
            Assert.StartsWith(Play.Text("Episode Name"), "Introduction");
            Assert.Equal(!animated, Play.Text("Episode Name") == "Introduction");
            Assert.False(DialogueManager.isActive);

            // The card gives way to the dialogue 6.5 s in. Two seconds later the first line is
            // fully shown and both title texts are cleared.
            Play.Seconds(4.4f);
            Assert.True(DialogueManager.isActive);
            Assert.False(Play.Active("Title Card"));

            Play.Seconds(2);
            Assert.Equal(Howdy, Line);
            Assert.Equal("", Play.Text("Episode Title") + Play.Text("Episode Name"));
        }

        [Fact]
        public void TheMenuLoadsSilentThenALocationLoopsItsTracksStartsItsDialogueAndSetsTheInterfaceExit()
        {
            Begin(() =>
            {
                var menu = Play.Get<Location>("Menu");
                (menu.ambientSound, menu.ambientPitch) = (Resources.Load<AudioClip>("Audio/Ambient/Silence"), 0.8f);
            });
            Assert.Equal(Game.menu, Game.currentLocation);
            Assert.False(Camera.accessToMoveCamera);
            Assert.False(Track("Music").loop);
            Assert.Equal((true, 0.8f), (Track("Ambient").loop, Track("Ambient").pitch));

            Barn.ambientMusic = Resources.Load<AudioClip>("Audio/Music/Silence");
            Barn.musicVolume = 0.5f;
            Barn.ambientSound = Resources.Load<AudioClip>("Audio/Ambient/Silence");
            Barn.ambientVolume = 0.4f;
            Barn.ambientPitch = 0.9f;
            (Barn.dialogueFile, Barn.unlocked, Barn.lockedMessageID) = ("Tutorial", true, "Locked");
            // Node 7 of Tutorial is the line asserted below.
            ToBarn("Tutorial/7");

            Assert.Equal(Barn, Game.currentLocation);
            Assert.True(Track("Music").loop && Track("Ambient").loop);
            // Volumes are compared to one decimal because the tracks reach them by fading.
            Assert.Equal(0.5f, Track("Music").volume, 1);
            Assert.Equal(0.4f, Track("Ambient").volume, 1);
            Assert.Equal(0.9f, Track("Ambient").pitch);
            Assert.Equal("If you want to talk to me, just tap on me.", Line);
            Assert.True(Play.Active("Interface Exit"));
            var exit = Game.interfaceTrainsitionParameters;
            // The exit copies the barn's unlocked flag, dialogue file and locked message, and
            // points back to the tutorial it came from.
            Assert.Equal((true, Tutorial, "Tutorial", "Locked"), (exit.unlocked, exit.toLocation, exit.dialogueFile, exit.lockedMessageID));

            // The answer closes the dialogue before the exit is used. On return the tutorial's
            // non-looping music and its first line come back, and the exit hides.
            Play.Answer();
            exit.Transition();
            Play.Seconds(4);
            Assert.Equal(Tutorial, Game.currentLocation);
            Assert.False(Track("Music").loop);
            Assert.Equal(Howdy, Line);
            Assert.False(Play.Active("Interface Exit"));
        }

        [Fact]
        public void AnArrivalDialogueWithABadIndexStartsItsFileAtTheFirstNode()
        {
            Begin();
            // A node part that is not a number should fall back to node 0, so Howdy shows, and the
            // fade still finishes.
            ToBarn("Tutorial/x");

            Assert.Equal(Barn, Game.currentLocation);
            Assert.Equal(Howdy, Line);
            Assert.True(Fader.screenClear);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void DraggingMovesTheCameraSmoothlyOrAtOnceAndStopsAtTheLocationsEdge(bool smoothing)
        {
            // The smoothing flag is the sixth SaveData argument, stored as Options JSON before the
            // game reads it.
            Begin(() => PlayerPrefs.SetString("Options", JsonUtility.ToJson(new SaveData(true, false, "en", true, "Default", smoothing, true, true, true, false))));
            Arrive(Tutorial);

            // A quarter screen to the right is 4.44 world units.
            Point(960);
            // Dragging right by 480 px, a quarter of 1920, moves the camera the other way by 17.78
            // / 4 = 4.44 units. Without smoothing it gets there in one frame; with smoothing it is
            // only partway after that frame.
            Point(1440);
            if (smoothing) Assert.InRange(X, -4.4f, -0.01f);
            else Assert.Equal(-4.44f, X, 2);
            Play.Seconds(2);
            Assert.Equal(-4.44f, X, 2);

            // The tutorial is 30 wide, the screen 17.78: the camera stops at 6.11.
            Point(0);
            Play.Seconds(2);
            Assert.Equal(6.11f, X, 2);
            // Releasing the pointer ends the drag.
            Point(0, false);
        }

        [Fact]
        public void DialogueTriggersAndInteractiveObjectsOpenNothingWhilePausedFadingLockedOrBusy()
        {
            InTutorial();
            var talk = Play.Get<DialogueTrigger>("Talk To Ricardo");
            var fence = Play.Get<InteractiveObject>("Old Fence");

            // Three refusals in turn: paused, a fade running, and interaction switched off. Each
            // pass resets pause and access, then waits 1.1 s so the 1 s fade ends before the next
            // pass.
            foreach (var refuse in new Action[] { () => Game.pause = true, () => Fader.DarkenAndAnDarken(1, Color.black), () => Camera.accessToInteractive = false })
            {
                refuse();
                talk.StartDialogue();
                fence.Action();
                Assert.False(DialogueManager.isActive);
                Game.pause = false;
                Camera.accessToInteractive = true;
                Play.Seconds(1.1f);
            }

            // In the menu only the trigger refuses; then an open dialogue refuses the trigger.
            Game.currentLocation = Game.menu;
            // In the menu the trigger is refused but the fence still opens its dialogue. Back in
            // the tutorial the trigger is refused again because that dialogue is still open.
            talk.StartDialogue();
            Assert.False(DialogueManager.isActive);
            fence.Action();
            Assert.Contains("fence", Line);
            Game.currentLocation = Tutorial;
            talk.StartDialogue();
            Assert.Contains("fence", Line);

            Play.Answer();
            talk.StartDialogue();
            // Only after the answer closes the fence dialogue does the trigger open its own line.
            Assert.Equal("Now let's head over to the barn.", Line);
        }

        [Fact]
        public void AnInteractiveObjectPlaysItsStatesInOrderRepeatsTheLastAndHandsStatesOn()
        {
            InTutorial();
            var fence = Play.Get<InteractiveObject>("Old Fence");
            var gate = new GameObject("Gate").AddComponent<InteractiveObject>();
            gate.states = new List<InteractiveObject.State>();
            // The first state hands a new state with this ID and sound to the gate when it plays.
            fence.states[0].friendedInteractiveObjects.Add(new InteractiveObject.FriendedInteractiveObject { ID = "Tutorial_Fence_Second", interactiveObject = gate, soundName = "Chest" });

            fence.Action();
            Assert.Equal("This old fence has seen better days.", Line);
            // The first state shows its line and plays no Steps sound. The gate now holds exactly
            // the handed state.
            Assert.Empty(Sources("Steps (Sound Effect)"));
            var given = Assert.Single(gate.states);
            Assert.Equal(("Tutorial_Fence_Second", "Chest"), (given.ID, given.soundName));

            // The last state repeats: each tap shows Fix and adds one more Steps source, 1 then 2.
            for (int i = 0; i < 2; i++)
            {
                Play.Answer();
                fence.Action();
                Assert.Equal(Fix, Line);
                Assert.Equal(i + 1, Sources("Steps (Sound Effect)").Length);
            }

            Play.Answer();
            // The handed state's ID brings up the same Fix line and plays Chest from the gate.
            gate.Action();
            Assert.Equal(Fix, Line);
            Assert.Single(Sources("Chest (Sound Effect)"));
        }

        [Theory]
        [InlineData(QuestTrigger.Mode.Destroy)]
        [InlineData(QuestTrigger.Mode.Hide)]
        [InlineData(QuestTrigger.Mode.Nothing)]
        public void AQuestTriggerSetsItsStepWithMessageAndVibrationThenDestroysHidesOrKeepsItself(QuestTrigger.Mode mode)
        {
            Begin();
            QuestManager.SetQuestStatus("TutorialIntroduction", 10);
            var trigger = new GameObject("Trigger").AddComponent<QuestTrigger>();
            (trigger.m_questName, trigger.m_setTheValue, trigger.m_ActionBeforeClick, trigger.m_messageID) = ("TutorialIntroduction", 5, mode, "Remove_Ads");

            // With interaction off, Action changes nothing: the value stays 10, no message or
            // vibration is logged, and the object stays active.
            Camera.accessToInteractive = false;
            trigger.Action();
            Host.Frame();
            Assert.Equal(10, QuestTutorialIntroduction.questValue);
            Assert.Empty(MessageArray.messages);
            Assert.DoesNotContain("Vibrate", Play.log);
            Assert.True(trigger.gameObject.activeSelf);

            Camera.accessToInteractive = true;
            trigger.Action();
            Assert.Equal(5, QuestTutorialIntroduction.questValue);
            // Remove_Ads resolves to this message text.
            Assert.Equal("Ads are turned off", Assert.Single(MessageArray.messages).message);
            Assert.Contains("Vibrate", Play.log);
            // Unity's bool operator reads a destroyed object as false. Destruction lands only
            // after the frame, while Hide deactivates the object and Nothing leaves it as it was.
            Assert.True(trigger);
            Host.Frame();
            Assert.Equal(mode != QuestTrigger.Mode.Destroy, (bool)trigger);
            Assert.Equal(mode == QuestTrigger.Mode.Nothing, trigger && trigger.gameObject.activeSelf);
        }

        [Fact]
        public void TheFaderCoversInItsColourAndClearsAgainIgnoringCallsWhileItRuns()
        {
            Begin();
            var blackout = Play.Get<Image>("Blackout");
            float A() => blackout.color.a;

            Fader.Darken(1f, new Color(1, 0, 0, 1));
            Assert.False(Fader.screenClear);
            Play.Seconds(0.5f);
            // This white call comes mid-fade and is ignored: alpha keeps the 0.5 reached after
            // half of one second, and the colour stays red.
            Fader.Darken(1f, Color.white);
            Assert.Equal(0.5f, A(), 2);
            Play.Seconds(0.55f);
            Assert.True(Fader.screenColor);
            Assert.Equal((1f, 0f), (blackout.color.r, blackout.color.g));
            Assert.Equal(1f, A(), 1);

            // Without a colour the fade keeps the last one.
            Fader.Darken(1f);
            Play.Seconds(0.25f);
            Assert.Equal(0.75f, A(), 2);
            Assert.Equal(0f, blackout.color.g);
            Play.Seconds(0.8f);
            Assert.True(Fader.screenClear);

            // Half the time to the colour, half back.
            Fader.DarkenAndAnDarken(2f, Color.black);
            Play.Seconds(0.5f);
            Assert.Equal(0.5f, A(), 2);
            Play.Seconds(0.75f);
            Assert.InRange(A(), 0.7f, 0.8f);
            Play.Seconds(0.8f);
            Assert.True(Fader.screenClear);
        }

        [Fact]
        public void AMusicOrAmbientTrackFadesInOverTheOldOneWhichIsThenDestroyed()
        {
            Begin();
            foreach (var kind in new[] { "Music", "Ambient" })
            {
                var old = Track(kind);
                // Ambient takes a pitch as well, 0.9, which is checked after the missing-clip
                // calls.
                Action play = () => { if (kind == "Music") SoundManager.PlayMusic("Silence", true, 0.8f); else SoundManager.PlayAmbient("Silence", true, 0.8f, 0.9f); };
                play();

                var tracks = Sources($"Silence ({kind} Track)");
                Assert.Equal(2, tracks.Length);
                // The new track starts at volume 0 under the Sound Manager object. After one frame
                // the old track has dropped below 1 and the new one has risen above 0.
                var fresh = tracks[1];
                Assert.Equal((0f, true, "Sound Manager"), (fresh.volume, fresh.isPlaying, fresh.transform.parent.name));
                Host.Frame();
                Assert.True(old.volume < 1 && fresh.volume > 0);

                // Two seconds complete the crossfade: the old track is destroyed and the new one
                // sits at 0.8.
                Play.Seconds(2);
                Assert.False(old);
                Assert.Equal(0.8f, fresh.volume, 1);

                // A missing clip changes nothing.
                SoundManager.PlayMusic("Nothing", false, 0.8f);
                SoundManager.PlayAmbient("Nothing", false, 0.8f, 0.9f);
                Play.Seconds(1);
                Assert.Same(fresh, Track(kind));
                // The surviving track keeps its pitch, 1 for music and the 0.9 given for ambient.
                Assert.Equal(kind == "Music" ? 1f : 0.9f, fresh.pitch);

                // A track played during a fade sends the one still fading out at once.
                play();
                play();
                Host.Frame();
                Assert.False(fresh);
            }
        }

        [Fact]
        public void ASoundEffectLastsItsClipAndTheMuteFlagsReachThePlayingTracksAndTheNewSounds()
        {
            Begin();
            SoundManager.SetMuteMusic(true);
            SoundManager.SetMuteSoundsAndAmbient(true);
            Assert.True(Track("Music").mute && Track("Ambient").mute);

            SoundManager.PlaySound("Chest", 0.5f);
            SoundManager.PlaySound("Nothing");
            // The missing clip creates no effect source, so exactly one effect exists, carrying
            // the given volume and the current mute flag.
            var chest = Assert.Single(Resources.FindObjectsOfTypeAll<AudioSource>(), s => s.name.EndsWith("(Sound Effect)"));
            Assert.Equal(("Chest (Sound Effect)", 0.5f, true, true), (chest.name, chest.volume, chest.mute, chest.isPlaying));
            // The effect still exists at 0.9 s and is gone by 1.1 s, so it is removed after its
            // clip has played.
            Play.Seconds(0.9f);
            Assert.True(chest);
            Play.Seconds(0.2f);
            Assert.False(chest);

            SoundManager.SetMuteMusic(false);
            SoundManager.SetMuteSoundsAndAmbient(false);
            Assert.False(Track("Music").mute || Track("Ambient").mute);

            // A component's own clip plays under the effects setting, read again on UpdateMute.
            var radio = SceneZero.Set(new GameObject("Radio").AddComponent<SoundManagerComponent>(),
                ("m_sound", Resources.Load<AudioClip>("Audio/Sounds/Chest")), ("m_volume", 0.3f), ("m_loop", true));
            // Turned off before the component's first frame, so its source starts muted.
            // UpdateMute is what picks up the change back.
            Options.Use.saveData.enableSFX = false;
            Host.Frame();
            var source = radio.audioSource;
            Assert.Equal((true, true, true, 0.3f), (source.isPlaying, source.mute, source.loop, source.volume));
            Options.Use.saveData.enableSFX = true;
            radio.UpdateMute();
            Assert.False(source.mute);
        }

        [Fact]
        public void ThePauseMenuStopsTheCameraAndResumingGivesBackTheLocationsPermission()
        {
            InTutorial();

            Play.Tap("Menu Button");
            Assert.True(Game.pause);
            // While paused, the pause menu replaces the interface and a drag leaves the camera at
            // x = 0.
            Assert.True(Play.Active("Pause Menu") && !Play.Active("Player Interface"));
            Point(960);
            Point(1440);
            Assert.Equal(0f, X);
            Point(0, false);

            Play.Tap("Resume");
            Assert.False(Game.pause);
            Assert.True(Play.Active("Player Interface") && !Play.Active("Pause Menu"));
            Point(960);
            Point(1440);
            // After resuming, the same drag moves the camera left again.
            Assert.True(X < 0);
            Point(0, false);

            // With the location's own permission off, resuming restores that permission instead of
            // turning movement on.
            Tutorial.accessToMoveCameraOnLocation = false;
            Play.Tap("Menu Button");
            Play.Tap("Resume");
            Assert.False(Camera.accessToMoveCamera);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TheWayBackToTheMenuGoesThroughTheAdMonologueOnlyWithAdsAndRebuildsTheScene(bool showAds)
        {
            InTutorial();
            Options.Use.saveData.showAds = showAds;
            // The old Manager is kept so the test can check it is destroyed once the scene is
            // rebuilt.
            var game = Game;

            Play.Tap("Menu Button");
            Play.Tap("Main Menu");
            Assert.False(Play.Active("Pause Menu"));
            // With ads on, an extra monologue must be answered before the scene changes; the
            // rewarded ad is logged only in that case.
            if (showAds)
            {
                Assert.Equal("I'll head back to the menu. Watching an ad there supports the developers.", Line);
                Play.Answer();
            }
            Play.Seconds(2);

            Assert.False(game);
            Assert.Equal(Game.menu, Game.currentLocation);
            Assert.Equal(showAds, Play.log.Contains("Ad: rewarded ad shown"));
        }

        [Fact]
        public void ALocationPlacesItsListedCharactersAndHidesTheOthers()
        {
            Begin();
            var ricardo = Play.Get<Character>("Ricardo");
            var emmett = new GameObject("Emmett").AddComponent<Character>();
            emmett.skins = new List<Character.Skin>();
            // Before any location is entered, Ricardo is hidden at zero scale.
            Assert.Equal(Vector3.zero, ricardo.transform.localScale);

            Arrive(Tutorial);
            // The tutorial places and scales Ricardo. Emmett, who is not listed there, stays at
            // zero scale.
            Assert.Equal(new Vector3(-1.67f, 0.132f, 0), ricardo.transform.position);
            Assert.Equal(new Vector3(0.7f, 0.7f, 0), ricardo.transform.localScale);
            Assert.Equal(Vector3.zero, emmett.transform.localScale);

            Arrive(Barn);
            Assert.Equal(new Vector3(0.5f, 0.1f, 0), ricardo.transform.position);
        }

        [Fact]
        public void ASkinChangesBehindItsOwnFadeOrWaitsForAnotherAndSpeakingSwitchesTheSkinsBools()
        {
            Begin();
            var ricardo = Play.Get<Character>("Ricardo");
            var shirt = ricardo.currentSkin;
            var animator = shirt.GetComponent<Animator>();
            (bool, bool) Bools() => (animator.GetBool("idle"), animator.GetBool("idle_speak"));
            var coat = new GameObject("Ricardo Coat", typeof(Animator));
            coat.transform.SetParent(ricardo.transform);
            coat.SetActive(false);
            ricardo.skins.Add(new Character.Skin { skinName = "Coat", gameObject = coat, startAnimation = "walk", allSkinAnimationsWithSpeak = new[] { new Character.AnimationState { name = "walk", hasSpeak = true } } });

            // Without the second argument the skin swap runs its own fade. At 0.25 s the shirt is
            // still shown under a covering screen, and by 0.55 s the coat has replaced it.
            ricardo.ResetSkin("Coat");
            Play.Seconds(0.25f);
            Assert.Same(shirt, ricardo.currentSkin);
            Assert.False(Fader.screenClear);
            Play.Seconds(0.3f);
            Assert.Same(coat, ricardo.currentSkin);
            Assert.False(shirt.activeSelf);
            ricardo.EnableSpeak();
            // The coat's walk state has a speaking version, so EnableSpeak sets walk_speak.
            Assert.True(coat.GetComponent<Animator>().GetBool("walk_speak"));
            ricardo.DisableSpeak();
            Play.Seconds(0.6f);
            Assert.True(Fader.screenClear);

            // With true, the swap waits for another fade: a second passes with no change, and the
            // swap happens under the 0.5 s fade started next.
            ricardo.ResetSkin("Shirt", true);
            Play.Seconds(1);
            Assert.Same(coat, ricardo.currentSkin);
            Fader.Darken(0.5f, Color.black);
            Play.Seconds(0.6f);
            Assert.True(shirt.activeSelf && !coat.activeSelf);

            // Ricardo speaks while his line is typed.
            DialogueManager.StartDialogue("Tutorial", 8);
            Play.Seconds(0.3f);
            Assert.Equal((false, true), Bools());
            Play.Seconds(1.5f);
            Assert.Equal((true, false), Bools());

            // An animation without a speaking one stays as it is.
            ricardo.SetAnimator("with_cigarette", true, "with_cigarette");
            ricardo.EnableSpeak();
            Assert.False(animator.GetBool("with_cigarette_speak"));
        }
    }
}
