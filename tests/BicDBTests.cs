using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BicDB.Container;
using BicDB.Storage;
using BicDB.Variable;
using NorraRo.Data;
using NorraRo.HandShop;
using NorraRo.InGame.Wall;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The data library: saved tables come back encrypted and whole, catalogues load from
    /// Resources, variables notify and virtual variables delegate.
    /// </summary>
    public class BicDBTests : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "bicdb-" + Guid.NewGuid().ToString("N"));
        readonly string savedFolder = Application.persistentDataPath;

        public BicDBTests()
        {
            Application.persistentDataPath = folder;
        }

        public void Dispose()
        {
            Application.persistentDataPath = savedFolder;
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
        }

        static TableContainer<CommonInfo> commonTable()
        {
            var table = new TableContainer<CommonInfo>("common");
            table.SetStorage(FileStorage.GetInstance());
            return table;
        }

        [Fact]
        public void SavedTableLoadsBackAndItsFileIsEncrypted()
        {
            var saved = commonTable();
            foreach (var (key, value) in new[] { ("Gold", 4321), ("HighScore", 77), ("SelectedHandNo", 3) })
            {
                var row = new CommonInfo();
                row.Key.AsString = key;
                row.Value.AsInt = value;
                saved.Add(row);
            }
            saved.Save();

            string file = Encoding.Latin1.GetString(File.ReadAllBytes(Directory.GetFiles(folder).Single()));
            Assert.DoesNotContain("Gold", file);
            Assert.DoesNotContain("HighScore", file);
            Assert.DoesNotContain("4321", file);

            var loaded = commonTable();
            loaded.Load();
            Assert.Equal(new[] { "Gold", "HighScore", "SelectedHandNo" }, loaded.Select(_row => _row.Key.AsString));
            Assert.Equal(new[] { 4321, 77, 3 }, loaded.Select(_row => _row.Value.AsInt));
            Assert.All(loaded, _row => Assert.Same(loaded, _row.Parent));
        }

        [Fact]
        public void LoadWithoutFileLeavesTableEmptyAndCallsBack()
        {
            var table = commonTable();
            Result result = null;
            table.Load(_result => result = _result);
            Assert.NotNull(result);
            Assert.True(result.IsSuccess);
            Assert.Empty(table);
        }

        [Fact]
        public void HandCatalogueLoadsFromResourcesWithQuestSides()
        {
            var hands = new TableContainer<HandModel>("handCatalogueTest");
            hands.SetStorage(ScriptableStorage.Instance);
            hands.Load(null, new ScriptableStorageParameter("Hands/_Table"));

            HandModel basic = hands.Single(_hand => _hand.No.AsInt == 1);
            Assert.Equal("Basic", basic.Name.AsString);
            Assert.Equal(0, basic.Price.AsInt);
            Assert.Empty(basic.GoldLineQuest);
            HandModel second = hands.Single(_hand => _hand.No.AsInt == 2);
            Assert.True(second.Price.AsInt > 0);
            Assert.Contains(second.GoldLineQuest, _side => _side.AsEnum == WallPositionType.Bottom);
            Assert.Same(hands, second.Parent);
        }

        [Fact]
        public void VariablesNotifyOnAssignmentAndVirtualOnesDelegate()
        {
            var stage = new EncryptedIntVariable(0);
            var skin = new VirtualStringVariable(() => "skin" + stage.AsInt);
            var seen = new List<string>();
            stage.OnChangedValueActions += (_variable, _message) => seen.Add("stage " + _variable.AsInt + _message);
            stage.OnChangedValueActions += skin.NotifyChanged;
            skin.OnChangedValueActions += (_variable, _message) => seen.Add(_variable.AsString);

            stage.AsInt = 5;
            stage.NotifyChanged(" cleared");
            Assert.Equal(new[] { "stage 5", "skin5", "stage 5 cleared", "skin5" }, seen);

            float stored = 1.5f;
            var playTime = new VirtualFloatVariable(() => stored) { Setter = _value => stored = _value };
            Assert.Equal("1.5", playTime.AsString);
            playTime.AsString = "2.25";
            Assert.Equal(2.25f, stored);
        }
    }
}
