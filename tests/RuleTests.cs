using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>The rules the play jobs rest on: walls, levels, targets, clear and fail.</summary>
    public class RuleTests
    {
        /// <summary>
        /// Wall pieces are the children of BoxArea, in sibling order.
        /// </summary>
        static List<dynamic> Boxes(GameRun game)
        {
            var area = game.Scene.BoxArea.transform;
            return Enumerable.Range(0, (int)area.childCount).Select(i => (dynamic)area.GetChild(i)).ToList();
        }

        [Fact]
        public void ASplitLeavesAGapOverTheCoverAndKeepsTheWallLength()
        {
            var middle = new GameRun();
            middle.StartGame();
            middle.AimAt(0);
            middle.Do("click ingame shoot", "run 0.9");
            var right = Boxes(middle).Where(b => (float)b.localPosition.x == 320).OrderBy(b => (float)b.localPosition.y).ToList();
            // The pieces are below, the gap, and above. They span y -450 to 450 (100 + 100 + 700 =
            // 900), so the wall keeps its length. Only the gap piece has its collider off.
            Assert.Equal(new[] { -400f, -300f, 100f }, right.Select(b => (float)b.localPosition.y));
            Assert.Equal(new[] { 100f, 100f, 700f }, right.Select(b => (float)b.localScale.y));
            Assert.Equal(new[] { true, false, true }, right.Select(b => (bool)GameRun.Component(b, "BoxCollider2D").enabled));

            // A cover at the end of the wall: the gap stays inside and the empty piece goes back to the pool.
            var end = new GameRun();
            end.StartGame();
            end.AimAt(211);
            end.Do("click ingame shoot", "run 0.8");
            var bottom = Boxes(end).Where(b => (float)b.localPosition.y == -470).OrderBy(b => (float)b.localPosition.x).ToList();
            // Two pieces remain. One of 100 spans -300 to -200 and one of 500 spans -200 to 300,
            // so no empty piece stays at the wall's end.
            Assert.Equal(new[] { -250f, 50f }, bottom.Select(b => (float)b.localPosition.x));
            Assert.Equal(new[] { 100f, 500f }, bottom.Select(b => (float)b.localScale.x));
        }

        [Fact]
        public void ARestoredCoverRisesOneLevelAtMostOverItsWallsLowestAndNotPastTheMaximum()
        {
            var game = new GameRun();
            game.Do("run 3");
            // Covers are set by hand on the static CoverTable. Set fills one side in table order,
            // and Bump moves a cover to its bumped position so the restore picks it up.
            var covers = ((IEnumerable<dynamic>)game.Static("NorraRo.Models.WallService", "CoverTable")).ToList();
            void Set(string side, params int[] levels)
            {
                var row = covers.Where(c => c.PositionType.AsEnum.ToString() == side).ToList();
                for (int i = 0; i < levels.Length; i++) row[i].Level.AsInt = levels[i];
            }
            void Bump(params int[] indexes)
            {
                foreach (int i in indexes) covers[i].Position.AsObject = covers[i].BumpedPosition.AsVector;
            }
            // Bottom: a bumped cover at 1 rises to 2, and one at 2 stays at 2, one over the wall's
            // lowest. Left rises from 3 to 4. The right covers are already at 4 and stay there.
            Set("Bottom", 1, 2, 2, 2, 2, 2);
            Set("Left", 3, 3, 3, 3, 3, 3, 3, 3, 3);
            Set("Right", 4, 4, 4, 4, 4, 4, 4, 4, 4);
            Bump(0, 1, 12, 21);
            // The restore is called directly with an empty callback, and run 1 lets it play out.
            GameRun.Call(game.Find("NorraRo.InGame.WallManager"), "PlayRestoreAnimation", new System.Action(() => { }));
            string output = game.Do("run 1", "show");
            Assert.Contains("covers Bottom: 2 2 2 2 2 2", output);
            Assert.Contains("covers Left: 4 3 3 3 3 3 3 3 3", output);
            Assert.Contains("covers Right: 4 4 4 4 4 4 4 4 4", output);
        }

        [Fact]
        public void TargetsShrinkEveryThreeLevelsDownToTheMinimum()
        {
            var game = new GameRun();
            game.StartGame();
            var stage = game.Static("NorraRo.Data.GameService", "GameTable")[0];
            var manager = game.Find("NorraRo.InGame.TargetManager");
            // The level and size pairs run from 120 at level 0 down to the minimum of 50 at level
            // 90.
            foreach (var (level, size) in new[] { (0, 120f), (9, 105f), (27, 92f), (90, 50f) })
            {
                stage.Level.AsInt = level;
                GameRun.Call(manager, "setTargetSizeLeveling");
                Assert.Equal(size, (float)game.Scene.Targets[1].transform.localScale.x);
            }
        }

        [Fact]
        public void TheStageClearsAndFailsOnlyWhileTheBallMoves()
        {
            var game = new GameRun();
            game.StartGame();
            var stage = game.Static("NorraRo.Data.GameService", "GameTable")[0];
            // The output length is marked so that only what follows is checked.
            int mark = game.Output.Length;
            // With no targets left and the ball outside the area, nothing happens while the ball
            // is not moving.
            game.Static("NorraRo.Data.GameService", "EnabledTargetCount").AsInt = 0;
            stage.Ball.Position.AsObject = game.Vector(0, -600);
            game.Do("run 0.5");
            Assert.DoesNotContain("[state] ", game.Output.Substring(mark));

            stage.Ball.Position.AsObject = game.Vector(0, -300);
            // The touch down and up at 0 0 end the aim so that shoot is accepted. After 0.7 s the
            // ball is moving.
            game.Do("touch down 0 0", "touch up 0 0", "click ingame shoot", "run 0.7");
            game.Static("NorraRo.Data.GameService", "EnabledTargetCount").AsInt = 0;
            // Setting the count to zero clears the stage at once, before any further run.
            Assert.EndsWith("[state] ClearStage\n[ball] Wait\n", game.Output);

            var fail = new GameRun();
            fail.StartGame();
            fail.Do("touch down 0 0", "touch up 0 0", "click ingame shoot", "run 0.7");
            // Moving the ball out during its flight fails the stage on the next frame.
            fail.Static("NorraRo.Data.GameService", "GameTable")[0].Ball.Position.AsObject = fail.Vector(0, -600);
            Assert.Contains("[state] FailStage (failFlow)", fail.Do("run 0.1"));
        }
    }
}
