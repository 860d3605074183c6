using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BicUtil.TableView;
using I2.Loc;
using NorraRo;
using NorraRo.Data;
using NorraRo.HandShop;
using NorraRo.InGame.Aim;
using NorraRo.InGame.Ball;
using NorraRo.InGame.Wall;
using NorraRo.Models;
using NorraRo.TableShop;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// One run of the game: builds the scene, wakes it and carries out typed commands, printing
    /// each game and aim state change and what `show` asks for.
    /// </summary>
    public sealed class Session
    {
        public readonly Scene Scene;
        readonly TextWriter output;

        public Session(string saveFolder, int? seed, TextWriter output)
        {
            this.output = output;
            Engine.Output = output;
            Application.persistentDataPath = Path.GetFullPath(saveFolder);
            if (seed.HasValue) UnityEngine.Random.InitState(seed.Value);
            foreach (GameState state in Enum.GetValues(typeof(GameState)))
            {
                GameService.State.SetOnChangedStateTo(state, () => output.WriteLine("[state] " + GameService.State.Current + Flow(GameService.State.FlowName)), int.MinValue);
            }
            foreach (AimState state in Enum.GetValues(typeof(AimState)))
            {
                GameService.AimState.SetOnChangedStateTo(state, () => output.WriteLine("[aim] " + GameService.AimState.Current), int.MinValue);
            }
            Scene = new Scene();
            foreach (BallState state in Enum.GetValues(typeof(BallState)))
            {
                Scene.Ball.State.SetOnChangedStateTo(state, () => output.WriteLine("[ball] " + Scene.Ball.State.Current), int.MinValue);
            }
            Engine.LoadScene();
        }

        bool quit;
        string command;

        public bool Finished => quit || Engine.QuitRequested;

        /// <summary>Carries out one command line; a wrong command prints why.</summary>
        public void Execute(string line)
        {
            var words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) return;
            output.WriteLine("> " + line.Trim());
            command = string.Join(" ", words);
            try
            {
                switch (words[0])
                {
                    case "run": Engine.Run(Number(words[1])); break;
                    case "click": Click(words[1], words.Length > 2 ? words[2] : null); break;
                    case "cell": Cell(words[1], int.Parse(words[2]), words[3]); break;
                    case "touch": Touch(words[1], new Vector2(Number(words[2]), Number(words[3]))); break;
                    case "back":
                        Engine.PressKey(KeyCode.Escape);
                        Engine.Step();
                        break;
                    case "language":
                        Scene.LanguageButton._Language = words[1];
                        Scene.LanguageButton.ApplyLanguage();
                        output.WriteLine("language " + LocalizationManager.CurrentLanguage);
                        break;
                    case "dropdown": PickLanguage(int.Parse(words[1])); break;
                    case "show": Show(); break;
                    case "quit": quit = true; break;
                    default: output.WriteLine("unknown command: " + words[0]); break;
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
            {
                output.WriteLine("usage: run SECONDS | click SCREEN BUTTON | cell hand|table ROW BUTTON | touch down|move|up X Y | back | language NAME | dropdown OPTION | show | quit");
            }
        }

        void Click(string screen, string button)
        {
            if (screen == "spotlight")
            {
                if (!Scene.Spotlight.gameObject.activeInHierarchy) output.WriteLine("not shown: spotlight");
                else Scene.Spotlight.OnClickedButton();
                return;
            }
            if (!Scene.Screens.TryGetValue(screen, out var target))
            {
                output.WriteLine("no screen " + screen + "; screens: " + string.Join(", ", Scene.Screens.Keys) + ", spotlight");
                return;
            }
            if (!target.gameObject.activeInHierarchy)
            {
                output.WriteLine("not shown: " + screen);
                return;
            }
            if (button == null) throw new FormatException();
            var actions = (Dictionary<string, Action>)target.GetType().GetField("OnClickedButtonActions", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
            if (!actions.ContainsKey(button))
            {
                output.WriteLine("no button " + button + " on " + screen + "; buttons: " + string.Join(", ", actions.Keys));
                return;
            }
            if (screen == "ingame" && !Scene.InGameButtons[button].activeInHierarchy)
            {
                output.WriteLine("not shown: " + screen + " " + button);
                return;
            }
            if (BehindSpotlight()) return;
            var method = target.GetType().GetMethod("OnClickedButton");
            Engine.Guard(() => method.Invoke(target, new object[] { button }));
        }

        /// <summary>Picks option N of the language dropdown, as a user picks it on screen.</summary>
        void PickLanguage(int option)
        {
            var dropdown = Scene.LanguageDropdown;
            if (option < 0 || option >= dropdown.options.Count)
            {
                output.WriteLine("no option " + option + "; options: " + Options());
                return;
            }
            dropdown.value = option;
            output.WriteLine("language " + LocalizationManager.CurrentLanguage);
        }

        void Cell(string shop, int row, string button)
        {
            var table = shop == "hand" ? Scene.HandTable : Scene.TableTable;
            if (!table.gameObject.activeInHierarchy || row < 1 || row > table.transform.GetChild(0).childCount)
            {
                output.WriteLine("not shown: " + shop + " cell " + row);
                return;
            }
            if (BehindSpotlight()) return;
            var cell = table.transform.GetChild(0).GetChild(row - 1).GetComponent<TableViewCell>();
            Engine.Guard(() => cell.OnClickedButton(button));
        }

        void Touch(string phase, Vector2 position)
        {
            var notifier = Scene.Touch;
            var touchEvent = phase == "down" ? notifier.OnTouchDown : phase == "move" ? notifier.OnTouchMove : phase == "up" ? notifier.OnTouchUp : null;
            if (touchEvent == null) throw new FormatException();
            if (phase == "down" && BehindSpotlight()) return;
            Engine.Guard(() => touchEvent.Invoke(position));
        }

        /// <summary>While the spotlight is shown it takes every tap, as its full-screen layer does in the game.</summary>
        bool BehindSpotlight()
        {
            if (!Scene.Spotlight.gameObject.activeInHierarchy) return false;
            output.WriteLine("behind the spotlight: " + command);
            return true;
        }

        void Show()
        {
            var stage = GameService.GameTable?.Count > 0 ? GameService.GetCurrentStage() : null;
            output.WriteLine("state " + GameService.State.Current + Flow(GameService.State.FlowName) + ", aim " + GameService.AimState.Current + ", ball " + Scene.Ball.State.Current + ", time scale " + Time.timeScale);
            output.WriteLine("screens: " + string.Join(", ", Scene.Screens.Where(s => s.Value.gameObject.activeInHierarchy).Select(s => s.Key))
                + "; buttons: " + string.Join(", ", Scene.InGameButtons.Where(b => b.Value.activeInHierarchy).Select(b => b.Key)));
            output.WriteLine("score " + Scene.ScoreText.text + ", " + Scene.HighScoreText.text + ", gold " + Scene.GoldText.text + ", saved gold " + CommonService.Gold.AsInt + ", high score " + CommonService.HighScore.AsInt + ", sound " + (Scene.SoundStateText.text == "" ? "-" : Scene.SoundStateText.text));
            if (stage != null)
            {
                output.WriteLine("stage " + stage.No.AsInt + ", ball " + Vec(Scene.Ball.transform.localPosition) + " spin " + Scene.Ball.Model.AngularVelocity.AsFloat.ToString("0", CultureInfo.InvariantCulture) + ", aim angle " + stage.Aim.ShootAngle.AsFloat.ToString("0.#", CultureInfo.InvariantCulture));
            }
            output.WriteLine("guide line " + (Scene.TouchGuide.gameObject.activeInHierarchy ? Vec(Scene.TouchGuide.GetPosition(0)) + " to " + Vec(Scene.TouchGuide.GetPosition(1)) + ", ball guide " + Vec(Scene.BallGuide.transform.localPosition) : "-"));
            output.WriteLine("way line: " + string.Join(" ", Enumerable.Range(0, Scene.WayLine.positionCount).Select(i => Vec(Scene.WayLine.GetPosition(i)))));
            output.WriteLine("targets: " + string.Join("; ", Scene.Targets.Select(t => (t.gameObject.activeSelf && t.GetComponent<BoxCollider2D>().enabled ? "on " : "off ") + Vec(t.transform.localPosition) + " size " + t.transform.localScale.x)));
            foreach (WallPositionType side in new[] { WallPositionType.Bottom, WallPositionType.Top, WallPositionType.Left, WallPositionType.Right })
            {
                var covers = WallService.CoverTable.Where(c => c.PositionType.AsEnum == side).Select(c => c.Level.AsInt + (c.IsBumped.AsBool ? "*" : ""));
                output.WriteLine("covers " + side + ": " + string.Join(" ", covers));
            }
            int boxes = Scene.BoxArea.transform.childCount;
            int gaps = Enumerable.Range(0, boxes).Count(i => !Scene.BoxArea.transform.GetChild(i).GetComponent<BoxCollider2D>().enabled);
            output.WriteLine("wall boxes " + boxes + ", gaps " + gaps + ", gold on table " + Enumerable.Range(0, Scene.GoldArea.transform.childCount).Count(i => Scene.GoldArea.transform.GetChild(i).gameObject.activeSelf));
            output.WriteLine("hands: " + string.Join("; ", HandDBManager.HandTable.Select(h => h.No.AsInt + " " + h.Name.AsString + " " + h.Price.AsInt + Owned(h.IsRetained.AsBool, h.IsSelected.AsBool))) + "; skin " + Scene.HandSkin.sprite?.name);
            output.WriteLine("tables: " + string.Join("; ", TableDBManager.Table.Select(t => t.No.AsInt + " " + t.Name.AsString + " " + t.Price.AsInt + Owned(t.IsRetained.AsBool, t.IsSelected.AsBool))) + "; skin " + Scene.TableSkin.sprite?.name);
            var masks = Scene.Spotlight.transform.Cast<Transform>().Where(t => t.name.StartsWith("Mask") && t.gameObject.activeSelf && t.localScale.x > 0).Select(t => Vec(t.localPosition));
            var questLines = Scene.MissionText.transform.parent.parent.Find("DescriptionLayer").Cast<Transform>().Where(t => t.gameObject.activeInHierarchy).Select(t => t.name.Substring("QuestLine".Length));
            output.WriteLine("language " + LocalizationManager.CurrentLanguage + " (dropdown " + Options() + "), spotlight " + (Scene.Spotlight.gameObject.activeInHierarchy ? "on" : "off") + " masks " + string.Join(" ", masks)
                + ", tutorial text " + Shown(Scene.DescriptionText) + ", mission text " + Shown(Scene.MissionText) + ", quest lines " + string.Join(" ", questLines));
        }

        string Options() => string.Join(", ", Scene.LanguageDropdown.options.Select((o, i) => i + " " + o.text));
        static string Owned(bool owned, bool selected) => selected ? " selected" : owned ? " owned" : "";
        static string Shown(UnityEngine.UI.Text text) => text.gameObject.activeInHierarchy ? "\"" + text.text + "\"" : "-";
        static string Flow(string flow) => flow == null ? "" : " (" + flow + ")";
        static string Vec(Vector2 v) => "(" + v.x.ToString("0", CultureInfo.InvariantCulture) + ", " + v.y.ToString("0", CultureInfo.InvariantCulture) + ")";
        static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);
    }
}
