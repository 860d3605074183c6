/*
 * Drives the game through text commands on a GameRun and searches its printed log and "show"
 * snapshots for side features: pause and sound, the hand and table shops, quest grants, tutorials,
 * ranking, the review and like pages, the back key, ads, analytics, language, and what a restart
 * restores. Each test builds a GameRun, usually calls StartGame, then feeds Do lists and
 * concatenates their outputs before asserting. Several tests open a second GameRun on the first
 * one's SaveFolder to prove a choice was saved. SetLevels and ClearFirstStage write the game's
 * static cover table and replay a known shot, so a stage outcome can be set up directly.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>Jobs 13–24 of the game (the tutorials in two tests), each driven through the scene the start builds.</summary>
    public class MoreJobTests
    {
        /// <summary>
        /// Sets the first levels.Length covers of one side, in CoverTable order, to the given
        /// levels through the game's static state; more levels than that side has covers would
        /// index past the filtered list and throw.
        /// </summary>
        static void SetLevels(GameRun game, string side, params int[] levels)
        {
            // The side is matched against the enum's name, so it must spell an enum value exactly;
            // ToList fixes the order that index i walks.
            var covers = ((IEnumerable<dynamic>)game.Static("NorraRo.Models.WallService", "CoverTable")).Where(c => c.PositionType.AsEnum.ToString() == side).ToList();
            for (int i = 0; i < levels.Length; i++) covers[i].Level.AsInt = levels[i];
        }

        /// <summary>Seed 1's first stage cleared by one shot that bumps one right cover.</summary>
        static string ClearFirstStage(GameRun game)
        {
            // With the default seed, angle 36 clears stage 0 in one shot, and 8 seconds lets the
            // ball stop and the clear run through to the next stage.
            game.AimAt(36);
            return game.Do("click ingame shoot", "run 8");
        }

        [Fact]
        public void PauseStopsTimeTogglesTheSavedSoundAndGivesUp()
        {
            var game = new GameRun();
            game.StartGame();
            // One Do call shows the popup before and after setSound, so a single string holds both
            // "sound ON" and "sound OFF".
            string paused = game.Do("click ingame pause", "show", "click pause setSound", "show");
            Assert.Contains("time scale 0", paused);
            Assert.Contains("sound ON", paused);
            Assert.Contains("sound OFF", paused);
            // The OFF choice is kept in IsOnSound as 0, the value a later GameRun on the same
            // SaveFolder starts from.
            Assert.Equal(0, (int)game.Static("NorraRo.Data.CommonService", "IsOnSound").AsInt);
            Assert.Contains("time scale 1", game.Do("click pause play", "show"));
            game.AimAt(90);
            // With sound off, a shot straight up plays no AudioSource in its first 1.5 seconds.
            Assert.DoesNotContain("AudioSource", game.Do("click ingame shoot", "run 1.5"));
            // giveUp from the pause popup passes through FailStage to GameOver within 2 seconds.
            string gaveUp = game.Do("click ingame pause", "click pause giveUp", "run 2");
            Assert.Contains("[state] FailStage", gaveUp);
            Assert.Contains("[state] GameOver", gaveUp);

            // Started again with the sound OFF saved, the game stays silent until it is switched ON.
            var again = new GameRun(saveFolder: game.SaveFolder);
            again.StartGame();
            again.AimAt(90);
            string silent = again.Do("click ingame shoot", "run 1", "click ingame pause", "show");
            Assert.Contains("sound OFF", silent);
            Assert.DoesNotContain("AudioSource", silent);
            // Switching sound back on and resuming makes the very next wall bump audible within a
            // second.
            Assert.Contains("AudioSource bumpedWallSound plays", again.Do("click pause setSound", "click pause play", "run 1"));
        }

        [Fact]
        public void HandShopBuysWithEnoughGoldSelectsAndDescribesQuests()
        {
            // 350 gold buys hand 3 for 300, leaving 350 − 300 = 50, which is too little for hand 4
            // at 1000, so that buy leaves it unowned.
            var game = new GameRun(gold: 350);
            string bought = game.Do("run 3", "click opening handshop", "run 1", "cell hand 3 buy", "cell hand 4 buy", "show");
            Assert.Contains("saved gold 50", bought);
            // Hand 4 carries no mark, showing the refused buy changed nothing, while the bought
            // hand 3 became selected.
            Assert.Contains("hands: 1 Basic 0 owned; 2 Red Glove 100; 3 Blue Glove 300 selected; 4 Gold Glove 1000;", bought);
            Assert.Contains("skin Hands/Blue/Hand", bought);
            // Hand 1 is owned and can be selected; hand 2 is not owned, so its select leaves hand
            // 1 selected.
            Assert.Contains("hands: 1 Basic 0 selected;", game.Do("cell hand 1 select", "cell hand 2 select", "show"));
            // A hand without quest sides still gets a description that closes, once for a double
            // click; the screens beneath take no taps meanwhile.
            string described = game.Do("cell hand 1 quest", "run 1", "click handshop close", "cell hand 2 buy", "click spotlight", "run 0.2", "click spotlight", "run 1", "show");
            // The log echoes each command after "> " and reports "behind the spotlight" for every
            // input the open description swallows, here the close button and the buy cell.
            Assert.Contains("behind the spotlight: click handshop close\n> cell hand 2 buy\nbehind the spotlight: cell hand 2 buy", described);
            Assert.Contains("screens: ingame, handshop", described);
            Assert.Contains("spotlight off", described);
            string quest = game.Do("cell hand 3 quest", "run 1", "show");
            // Hand 3's quest is described by its sides, Right and Left, with no masks and no
            // tutorial or mission text.
            Assert.Contains("spotlight on masks , tutorial text -, mission text -, quest lines Right Left", quest);
            // The spotlight must be dismissed first; tableShop then replaces the hand shop rather
            // than stacking on it.
            Assert.Contains("screens: ingame, tableshop", game.Do("click spotlight", "run 1", "click handshop tableShop", "run 1", "show"));
            // Closing the table shop returns to the title, not to the hand shop it came from.
            Assert.Contains("screens: opening, ingame", game.Do("click tableshop close", "run 1", "show"));
        }

        [Fact]
        public void TableShopSwapsTheTableBehindTheWalls()
        {
            // 200 gold buys table 2 for exactly 200, leaving 0.
            var game = new GameRun(gold: 200);
            string bought = game.Do("run 3", "click opening handshop", "run 1", "click handshop tableShop", "run 1", "cell table 2 buy", "show");
            Assert.Contains("saved gold 0", bought);
            Assert.Contains("tables: 1 Basic 0 owned; 2 Green Felt 200 selected; 3 Royal 500; skin Tables/Green/TableBottom", bought);
            // Selecting another table first takes the walls away: 1.5 seconds in every top cover
            // is starred and table 2 is still selected, so the swap waits for the walls.
            string wallsOut = game.Do("cell table 1 select", "run 1.5", "show");
            Assert.Contains("covers Top: 1* 1* 1* 1* 1* 1*", wallsOut);
            Assert.Contains("2 Green Felt 200 selected", wallsOut);
            // After 3 more seconds the Basic skin is on and the top covers show unstarred again.
            string swapped = game.Do("run 3", "show");
            Assert.Contains("tables: 1 Basic 0 selected; 2 Green Felt 200 owned; 3 Royal 500; skin Tables/Basic/TableBottom", swapped);
            Assert.Contains("covers Top: 1 1 1 1 1 1", swapped);
            Assert.Contains("screens: ingame, handshop", game.Do("click tableshop handShop", "run 1", "show"));
        }

        [Fact]
        public void AClearedStageGrantsAQuestHandOrShowsTheLastTwoCovers()
        {
            // Four bottom covers at level 2 and two at level 1 leave the quest unfinished, so the
            // clear lights the two masks at (150, -470) and (250, -470) with the mission text.
            var near = new GameRun();
            near.StartGame();
            SetLevels(near, "Bottom", 2, 2, 2, 2, 1, 1);
            string quest = ClearFirstStage(near) + near.Do("run 1", "show");
            Assert.Contains("spotlight on masks (150, -470) (250, -470), tutorial text -, mission text \"Raise the lit walls to win a new hand.\"", quest);
            Assert.Contains("spotlight off", near.Do("click spotlight", "run 1", "show"));

            var done = new GameRun();
            done.StartGame();
            // With all six bottom covers at level 2 the clear completes the quest and grants the
            // Red Glove, selected and wearing its skin.
            SetLevels(done, "Bottom", 2, 2, 2, 2, 2, 2);
            string granted = ClearFirstStage(done) + done.Do("run 1", "show");
            Assert.Contains("mission text \"Quest clear! You got a new hand.\"", granted);
            Assert.Contains("2 Red Glove 100 selected", granted);
            Assert.Contains("skin Hands/Red/Hand", granted);
        }

        [Fact]
        public void TutorialsRunOnceOnAFirstGame()
        {
            // With no tutorial listed as shown, every tutorial runs on this first game.
            var game = new GameRun(shown: "");
            // The spotlight swallows the pause click and the touch, so the state stays ReadyStage
            // at time scale 1; each spotlight click then steps through the target, drag and shoot
            // tutorials.
            string control = game.StartGame() + game.Do("click ingame pause", "touch down 0 0", "show", "click spotlight", "run 2.5", "show", "click spotlight", "run 1", "show");
            Assert.Contains("behind the spotlight: click ingame pause\n> touch down 0 0\nbehind the spotlight: touch down 0 0\n> show\nstate ReadyStage, aim Wait, ball Wait, time scale 1", control);
            Assert.Contains("spotlight on masks (0, 300) (150, 150), tutorial text \"Hit every target with one shot.\"", control);
            // The drag tutorial moves the aim by itself, logging Aming and then Wait.
            Assert.Contains("[aim] Aming\n[aim] Wait", control);
            Assert.Contains("tutorial text \"Drag to aim the cue.\"", control);
            Assert.Contains("spotlight on masks (0, -560), tutorial text \"Press the button to shoot.\"", control);
            game.Do("click spotlight", "run 1");
            // Angle 222 bumps a wall; the loop steps 0.05 seconds at a time until the bumped-wall
            // tutorial freezes time at scale 0.
            game.AimAt(222);
            string bumped = game.Do("click ingame shoot");
            while ((float)game.Static("UnityEngine.Time", "timeScale") > 0) bumped += game.Do("run 0.05");
            // A click while the spotlight fades in does nothing: the earlier tutorial's action is gone.
            bumped += game.Do("click spotlight", "run 1", "show", "click spotlight", "run 8");
            Assert.Contains("time scale 0", bumped);
            Assert.Contains("tutorial text \"A bumped wall opens a gap. Keep the ball inside!\"", bumped);
            // A double click on the gold wall tutorial closes it once, not the next one too.
            string rotate = game.Do("click spotlight", "run 0.5", "click spotlight", "run 2", "show");
            // After the double click closes the gold-wall tutorial once, the rotate-ball tutorial
            // comes up with its mask at (64, 380).
            Assert.Contains("spotlight on masks (64, 380), tutorial text \"A spinning ball bends off the walls.\"", rotate);

            var again = new GameRun(saveFolder: game.SaveFolder);
            // The restart on the same SaveFolder shows no spotlight, because the first run saved
            // its tutorials as shown.
            Assert.Contains("spotlight off", again.StartGame() + again.Do("show"));
        }

        [Fact]
        public void GoldWallAndTakeGoldTutorialsFollowARaisedWall()
        {
            // Listing control, rotateBall and gameOver as shown leaves only the gold-wall and
            // take-gold tutorials to appear.
            var game = new GameRun(shown: "control rotateBall gameOver");
            game.StartGame();
            string goldWall = ClearFirstStage(game) + game.Do("show", "click spotlight", "run 1");
            // The first clear raises one right cover, and the gold-wall spotlight lights it at
            // (320, -100).
            Assert.Contains("spotlight on masks (320, -100), tutorial text \"Bumped walls come back stronger after a clear.\"", goldWall);
            game.AimAt(0);
            // A shot at angle 0 leaves through a gap, which brings the take-gold tutorial; once it
            // is closed, the run ends in GameOver.
            string takeGold = game.Do("click ingame shoot", "run 4", "show", "click spotlight", "run 3");
            Assert.Contains("tutorial text \"Raised walls turn into gold when the ball gets out.\"", takeGold);
            Assert.Contains("[state] GameOver", takeGold);
        }

        [Fact]
        public void RankingLoadsTheWeeklyBoard()
        {
            var game = new GameRun();
            game.StartGame();
            // Ranking is opened from the game-over buttons, so a give-up comes first.
            string output = game.Do("click ingame pause", "click pause giveUp", "run 2", "click ingame ranking", "run 1", "show", "click ranking showUI", "click ranking close", "run 1", "show");
            Assert.Contains("LeaderBoard LEADERBOARD_ID_PLACEHOLDER Weekly", output);
            Assert.Contains("screens: ranking", output);
            Assert.Contains("GPGS ShowLeaderBoardUI", output);
            // Closing the ranking returns to the game screen with only the game-over retry listed
            // among the buttons.
            Assert.Contains("screens: ingame; buttons: retry", output);
        }

        [Fact]
        public void ReviewLikeAndMoreGamesOpenTheirPages()
        {
            var game = new GameRun();
            // The review popup plays a dance, and its review button opens the store page and
            // returns to the title.
            string review = game.Do("run 3", "click opening review", "run 1", "show", "click review review", "run 1", "show");
            Assert.Contains("Animator CoupleDance plays ReviewDance", review);
            Assert.Contains("screens: ingame, review", review);
            Assert.Contains("Application.OpenURL market://details?id=com.example.tablegame&referrer=utm_source%3Dbigjam%26utm_campaign%3Dreview", review);
            Assert.Contains("screens: opening, ingame", review);
            // The like popup plays its own dance and opens the studio page before returning to the
            // title.
            string like = game.Do("click opening facebook", "run 1", "click facebook like", "run 1", "show");
            Assert.Contains("Animator CoupleDance plays LikeDance", like);
            Assert.Contains("Application.OpenURL http://www.studio.example", like);
            Assert.Contains("screens: opening, ingame", like);
            Assert.Contains("Application.OpenURL market://search?q=pub:Sample Studio", game.Do("click opening moreGame"));
        }

        [Fact]
        public void BackKeyOpensExitPauseOrGoesHome()
        {
            var game = new GameRun();
            // Pressed twice, back opens one exit popup, and one pause popup that gives time back.
            Assert.Contains("screens: ingame, exit;", game.Do("run 3", "back", "back", "run 1", "show"));
            // The exit popup's back button returns to the title, with the game screen beneath it.
            Assert.Contains("screens: opening, ingame;", game.Do("click exit back", "run 1", "show"));
            game.Do("click opening start", "run 2");
            // During play, back twice still opens just one pause popup.
            Assert.Contains("screens: ingame, pause", game.Do("back", "back", "show"));
            Assert.Contains("time scale 1", game.Do("click pause play", "show"));
            // At game over, back goes home through homeFlow, the same route as the home button.
            string home = game.Do("back", "click pause giveUp", "run 2", "back", "run 2");
            Assert.Contains("[state] Opening (homeFlow)", home);
            // Back on the title opens the exit popup, whose exit button quits the application.
            var quit = game.Do("back", "run 1", "click exit exit");
            Assert.Contains("Application.Quit", quit);
        }

        [Fact]
        public void AnAdShowsAtMostOnceIn180CountedSecondsWhenReady()
        {
            var game = new GameRun();
            game.StartGame();
            // Forcing the ad to be ready leaves the time since the last ad as the only condition
            // on showing it.
            game.CallStatic("UnityEngine.Advertisements.Advertisement", "SetReadyForTest", true);
            // The first retry comes only seconds in, so no ad shows.
            string first = game.Do("click ingame pause", "click pause giveUp", "run 2", "click ingame retry", "run 3");
            Assert.DoesNotContain("Advertisement.Show", first);
            Assert.Contains("[state] ReadyGame (retryGame)", first);
            // About 170 seconds in: counted in real seconds at 60 frames a second, not yet 180.
            Assert.DoesNotContain("Advertisement.Show", game.Do("click ingame pause", "click pause giveUp", "run 155", "click ingame retry", "run 3"));
            // A further 181 seconds pushes the counted time past 180, so this retry shows the
            // video and still goes on to ReadyGame.
            string later = game.Do("click ingame pause", "click pause giveUp", "run 181", "click ingame retry", "run 3");
            Assert.Contains("Advertisement.Show video", later);
            Assert.Contains("[state] ReadyGame (retryGame)", later);
            // Showing an ad restarts the count, so a retry 2 seconds later shows none.
            string soon = game.Do("click ingame pause", "click pause giveUp", "run 2", "click ingame retry", "run 3");
            Assert.DoesNotContain("Advertisement.Show", soon);
            Assert.Contains("[state] ReadyGame (retryGame)", soon);
        }

        [Fact]
        public void FirstRunAnalyticsAreSentOnlyOnTheFirstRun()
        {
            var game = new GameRun();
            // Two game overs in one run are reported with Times 1 and 2, after Opening and
            // ReadyGame.
            string output = game.StartGame() + game.Do("click ingame pause", "click pause giveUp", "run 2", "click ingame retry", "run 3", "click ingame pause", "click pause giveUp", "run 2");
            Assert.Contains("Analytics.CustomEvent Opening", output);
            Assert.Contains("Analytics.CustomEvent ReadyGame", output);
            Assert.Contains("Analytics.CustomEvent GameOver Times=1, Score=0", output);
            Assert.Contains("Analytics.CustomEvent GameOver Times=2, Score=0", output);
            var second = new GameRun(saveFolder: game.SaveFolder);
            // A second run on the same save sends no analytics at all.
            Assert.DoesNotContain("Analytics", second.StartGame() + second.Do("click ingame pause", "click pause giveUp", "run 2"));
        }

        [Fact]
        public void LanguageSwitchesTheTutorialTexts()
        {
            var game = new GameRun(shown: "");
            // An unknown language name leaves the previous choice, Japanese, in place.
            Assert.Contains("language Japanese", game.Do("language Japanese"));
            Assert.Contains("language Japanese", game.Do("language Klingon"));
            // The dropdown lists its entries by index: 0 English, 1 Japanese.
            Assert.Contains("language English (dropdown 0 English, 1 Japanese)", game.Do("language English", "show"));
            Assert.Contains("language Japanese", game.Do("dropdown 1"));
            Assert.Contains("tutorial text \"1回のショットですべてのターゲットに当てよう。\"", game.StartGame() + game.Do("show"));
            // Switching to English mid-tutorial makes the next tutorial page English.
            Assert.Contains("tutorial text \"Drag to aim the cue.\"", game.Do("dropdown 0", "click spotlight", "run 2.5", "show"));
        }

        [Fact]
        public void ASecondStartGivesBackWhatWasSaved()
        {
            var game = new GameRun(gold: 1000);
            // 1000 gold buys hand 2 for 100 and table 2 for 200, leaving 1000 − 100 − 200 = 700.
            game.Do("run 3", "click opening handshop", "run 1", "cell hand 2 buy", "click handshop tableShop", "run 1", "cell table 2 buy", "click tableshop close", "run 1", "click opening start", "run 2");
            ClearFirstStage(game);
            game.Do("click ingame pause", "click pause setSound", "click pause play");
            // Every save file is read as Latin1 text and none may contain the word Gold.
            Assert.All(System.IO.Directory.GetFiles(game.SaveFolder), file => Assert.DoesNotContain("Gold", System.IO.File.ReadAllText(file, System.Text.Encoding.Latin1)));
            var again = new GameRun(saveFolder: game.SaveFolder);
            string output = again.Do("run 3", "click opening start", "run 2", "click ingame pause", "show");
            // The restored gold 700, high score 1 from the cleared stage, and sound OFF all come
            // from the first run's save.
            Assert.Contains("saved gold 700, high score 1, sound OFF", output);
            Assert.Contains("2 Red Glove 100 selected", output);
            Assert.Contains("2 Green Felt 200 selected", output);
            Assert.Contains("skin Hands/Red/Hand", output);
            Assert.Contains("skin Tables/Green/TableBottom", output);
            Assert.Contains("spotlight off", output);
        }
    }
}
