/*
 * Drives the core play loop through text commands on a GameRun: the title, new games, aiming,
 * shooting, clears, wall bumps, failing, giving up, boosting, retry, home and reset. Each test
 * starts the game, aims with AimAt, and runs time with "run", then checks log lines, "show"
 * snapshots and scene transforms. X and Y read local positions through dynamic so the tests can
 * measure scene objects directly. RaiseAWallThenFail sets up the game-over state that several
 * tests build on.
 */
using System;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>Jobs 1–12 of the game, each driven through the scene the start builds.</summary>
    public class PlayJobTests
    {
        /// <summary>
        /// Reads localPosition through dynamic, so a transform without that member fails at runtime
        /// rather than at compile time.
        /// </summary>
        static float X(dynamic transform) => (float)transform.localPosition.x;
        static float Y(dynamic transform) => (float)transform.localPosition.y;

        /// <summary>Seed 1: a cleared first stage raises one right cover, then a shot right fails through a gap.</summary>
        static string RaiseAWallThenFail(GameRun game)
        {
            // Angle 36 clears stage 0 and raises a right cover; then angle 0 sends the ball out
            // through a gap within 5 seconds.
            game.StartGame();
            game.AimAt(36);
            game.Do("click ingame shoot", "run 8");
            game.AimAt(0);
            return game.Do("click ingame shoot", "run 5");
        }

        [Fact]
        public void TitleLoadsTheSaveAndSlidesTheWallsIn()
        {
            var game = new GameRun();
            // At 0.05 seconds the bottom covers are still starred; by 3 seconds they have slid in
            // and the logo rests at y 240.
            string start = game.Do("run 0.05", "show");
            Assert.Contains("[state] Opening", start);
            Assert.Contains("covers Bottom: 1* 1* 1* 1* 1* 1*", start);
            string later = game.Do("run 3", "show");
            Assert.Contains("screens: opening", later);
            Assert.Contains("covers Bottom: 1 1 1 1 1 1", later);
            Assert.Equal(240f, Y(game.Scene.OpeningLayer.transform.Find("Logo")), 1);
            Assert.Contains("hands: 1 Basic 0 selected; 2 Red Glove 100", later);
            Assert.Contains("tables: 1 Basic 0 selected", later);
        }

        [Fact]
        public void NewGamePlacesTargetsApartAndShowsTheAim()
        {
            var game = new GameRun(seed: 5);
            string output = game.StartGame() + game.Do("show");
            Assert.Contains("[state] ReadyGame (newGame)\n", output);
            Assert.Contains("[state] ReadyStage\n", output);
            Assert.Contains("[aim] Wait", output);
            Assert.Contains("screens: ingame", output);
            // Every pair among the targets and the ball must be at least 200 apart.
            var places = ((System.Collections.IEnumerable)game.Scene.Targets).Cast<dynamic>().Select(t => (X(t.transform), Y(t.transform))).ToList();
            places.Add((X(game.Scene.Ball.transform), Y(game.Scene.Ball.transform)));
            for (int i = 0; i < places.Count; i++)
                for (int j = i + 1; j < places.Count; j++)
                    Assert.True(Math.Sqrt(Math.Pow(places[i].Item1 - places[j].Item1, 2) + Math.Pow(places[i].Item2 - places[j].Item2, 2)) >= 200);
            // The cue has slid in onto the ball.
            Assert.Equal(X(game.Scene.Ball.transform), X(game.Scene.Aim.transform), 1);
            Assert.Equal(Y(game.Scene.Ball.transform), Y(game.Scene.Aim.transform), 1);

            // A new game after one that reached stage 1 starts again at stage 0 with the largest targets.
            var again = new GameRun();
            // Reaching stage 1 and failing, then going home and starting again, must reset the
            // stage to 0 with both targets at size 120.
            RaiseAWallThenFail(again);
            string next = again.Do("click ingame home", "run 4", "click opening start", "run 2", "show");
            Assert.Contains("stage 0,", next);
            Assert.Matches("targets: on [^;]* size 120; on [^;]* size 120", next);
        }

        [Fact]
        public void AimFollowsTheTouchAndItsGuideStopsAtAWall()
        {
            var game = new GameRun();
            game.StartGame();
            // Dragging from (0, 0) to (-300, -400) sets the aim angle to 180, and lifting the
            // touch returns the aim to Wait.
            string output = game.Do("touch down 0 0", "touch move -300 -400", "show", "touch up -300 -400");
            Assert.Contains("[aim] Aming", output);
            Assert.EndsWith("[aim] Wait\n", output);
            Assert.Contains("aim angle 180", output);
            // The ball (radius 20) at (0, -300) aimed left stops against the left wall at x = -300.
            Assert.Contains("guide line (0, -300) to (-260, -300), ball guide (-280, -300)", output);
        }

        [Fact]
        public void ShootDrivesTheBallAlongTheAim()
        {
            var game = new GameRun();
            game.StartGame();
            game.AimAt(90);
            // 0.62 seconds covers the shoot animation and its sound, and the ball is in MoveBall
            // by the end.
            string output = game.Do("click ingame shoot", "run 0.62");
            Assert.Contains("[state] Animating (ShootAnimation)", output);
            Assert.Contains("AudioSource shootSound plays\n[state] MoveBall", output);
            float before = Y(game.Scene.Ball.transform);
            string moved = game.Do("run 0.1", "show");
            Assert.Equal(0f, X(game.Scene.Ball.transform), 1);
            // In 0.1 seconds the ball climbs 130 to 150 units with x held at 0, which is about
            // 1300 to 1500 units a second.
            Assert.InRange(Y(game.Scene.Ball.transform) - before, 130, 150);
            // The guide line is hidden while the ball moves, and the way line starts at the ball's
            // start point (0, -300).
            Assert.Contains("guide line -\nway line: (0, -300) ", moved);
        }

        [Fact]
        public void ClearingAStageScoresAndLevelsTheBumpedCover()
        {
            var game = new GameRun();
            game.StartGame();
            game.AimAt(36);
            string output = game.Do("click ingame shoot", "run 8", "show");
            Assert.Contains("[state] ClearStage", output);
            Assert.Contains("[state] ReadyStage (nextStage)", output);
            Assert.Contains("score 1, HIGH 1, gold 0, saved gold 0, high score 1", output);
            // The one cover bumped on the right, the fourth, is raised to level 2.
            Assert.Contains("covers Right: 1 1 1 2 1 1 1 1 1", output);
            Assert.Contains("targets: on (-226, -197) size 120; on (-86, 382) size 120", output);
            // The clear also lifts TodayHighScore to 1.
            Assert.Equal(1, (int)game.Static("NorraRo.Data.CommonService", "TodayHighScore").AsInt);
        }

        [Fact]
        public void AWallBumpSplitsTheWallAndPushesTheCoverOut()
        {
            var game = new GameRun();
            game.StartGame();
            game.AimAt(0);
            // By 1.15 seconds the ball has hit the right wall, splitting it into 6 boxes around 1
            // gap.
            string output = game.Do("click ingame shoot", "run 1.15", "show");
            Assert.Contains("AudioSource bumpedWallSound plays", output);
            Assert.Contains("covers Right: 1 1* 1 1 1 1 1 1 1", output);
            Assert.Contains("wall boxes 6, gaps 1", output);
            // Cover 22 is pushed outward to x 470.
            Assert.Equal(470f, X(game.Scene.Covers[22].transform), 1);
            // The way line gains a point where the ball met the right wall.
            Assert.Matches(@"way line: \(0, -300\) .* \(280, -300\) ", output);
        }

        [Fact]
        public void FailingThroughAGapThrowsGoldAndReportsScores()
        {
            var game = new GameRun();
            string output = RaiseAWallThenFail(game) + game.Do("show");
            Assert.Contains("[state] FailStage (failFlow)", output);
            Assert.Contains("AudioSource coinSound plays\n[state] GameOver", output);
            Assert.Contains("GPGS ReportScore LEADERBOARD_ID_STAGE 1", output);
            // The failed run reports 10 gold, matching "gold on table 1".
            Assert.Contains("GPGS ReportScore LEADERBOARD_ID_GOLD_EARNED 10", output);
            Assert.Contains("GPGS ReportScore LEADERBOARD_ID_GOLD_TOTAL 10", output);
            Assert.Contains("buttons: retry, ranking, handshop, home", output);
            Assert.Contains("gold on table 1", output);
        }

        [Fact]
        public void GivingUpEndsTheGameFromTheAimAndFromAMovingBall()
        {
            var game = new GameRun();
            game.StartGame();
            // The game-screen giveUp is hidden during aiming, so only the pause popup's giveUp
            // ends this game.
            string fromAim = game.Do("click ingame giveUp", "click ingame pause", "click pause giveUp", "run 1");
            Assert.Contains("not shown: ingame giveUp", fromAim);
            Assert.Contains("[state] FailStage\n[aim] Hide", fromAim);
            Assert.Contains("[state] GameOver", fromAim);
            game.Do("click ingame home", "run 2", "click opening start", "run 2");
            game.AimAt(90);
            // While the ball moves, the game-screen giveUp is shown and ends the game through
            // giveUpFlow.
            string fromShot = game.Do("click ingame shoot", "run 0.8", "click ingame giveUp", "run 1");
            Assert.Contains("[state] FailStage (giveUpFlow)", fromShot);
            Assert.Contains("[state] GameOver", fromShot);
        }

        [Fact]
        public void BoostSpeedsASlowBallUpToTheCap()
        {
            var game = new GameRun();
            game.StartGame();
            game.AimAt(28);
            // Angle 28 leaves the ball slow after 8 seconds, which adds boost to the shown
            // buttons.
            string slow = game.Do("click ingame shoot", "run 8", "show");
            Assert.Contains("[ball] Slow", slow);
            Assert.Contains("boost", slow.Split('\n').First(l => l.StartsWith("screens:")));
            // Four boosts reach the cap of time scale 100.
            string boosted = game.Do("click ingame boost", "click ingame boost", "click ingame boost", "click ingame boost", "show");
            Assert.Contains("time scale 100", boosted);
            // Giving up restores time scale 1.
            Assert.Contains("time scale 1\n", game.Do("click ingame giveUp", "show"));
        }

        [Fact]
        public void RetryTakesTheGoldRewindsAndReplaysTheLastStage()
        {
            var game = new GameRun();
            // A retry clicked on the title, where the button is hidden, is not kept for a later game over.
            string refused = game.Do("run 3", "click ingame retry", "click ingame nothing");
            Assert.Contains("not shown: ingame retry", refused);
            // An unknown button name is answered with the full list of the screen's buttons.
            Assert.Contains("no button nothing on ingame; buttons: retry, handshop, home, shoot, boost, giveUp, reset, pause, ranking", refused);
            // Without a retry click, the game over never moves on to TakeGold.
            Assert.DoesNotContain("[state] TakeGold", RaiseAWallThenFail(game) + game.Do("run 2"));
            string rewinding = game.Do("click ingame retry", "run 3.3", "show");
            Assert.Contains("[state] TakeGold (retryFlow)\n[state] Rewind (retryFlow)\n", rewinding);
            // Played backwards, the shot closes one of the two gaps it opened, then the other.
            Assert.Contains("wall boxes 8, gaps 1", rewinding);
            string output = game.Do("run 1.7", "show");
            Assert.Contains("[state] ReadyGame (retryGame)\n[state] ReadyStage", output);
            Assert.Contains("saved gold 10", output);
            // The rewind returns the ball to (-46, 132) and restores the same targets.
            Assert.Contains("ball (-46, 132)", output);
            Assert.Contains("targets: on (-226, -197) size 120; on (-86, 382) size 120", output);
            Assert.Contains("covers Right: 1 1 1 1 1 1 1 1 1", output);
            Assert.Contains("wall boxes 4, gaps 0", output);
        }

        [Fact]
        public void HomeRewindsBackToTheTitle()
        {
            var game = new GameRun();
            game.StartGame();
            game.AimAt(0);
            // Home at game over rewinds first and only then returns to the title.
            string output = game.Do("click ingame shoot", "run 5", "click ingame home", "run 4", "show");
            Assert.Contains("[state] GameOver\n", output);
            Assert.Contains("[state] Rewind (homeFlow)\n[state] Opening (homeFlow)", output);
            Assert.Contains("screens: opening", output);
        }

        [Fact]
        public void ResetStartsAFreshFirstStage()
        {
            var game = new GameRun();
            game.StartGame();
            var before = X(game.Scene.Targets[0].transform);
            // Reset starts a new game at stage 0 with newly placed targets, so the first target's
            // x changes.
            string output = game.Do("click ingame reset", "run 1", "show");
            Assert.Contains("[state] ReadyGame (resetGame)\n", output);
            Assert.Contains("stage 0,", output);
            Assert.NotEqual(before, X(game.Scene.Targets[0].transform));
        }
    }
}
