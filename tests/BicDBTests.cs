using System;
using System.IO;
using BicDB.Container;
using BicDB.Storage;
using NorraRo.Data;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The data library: a table with no saved file loads empty and still calls back.</summary>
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
        public void LoadWithoutFileLeavesTableEmptyAndCallsBack()
        {
            var table = commonTable();
            Result result = null;
            table.Load(_result => result = _result);
            Assert.NotNull(result);
            Assert.True(result.IsSuccess);
            Assert.Empty(table);
        }
    }
}
