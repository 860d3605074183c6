using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using BicDB.Container;
using UnityEngine;

namespace BicDB.Storage
{
    /// <summary>
    /// Keeps each table as one file, Application.persistentDataPath/NAME.bicdb: the table's JSON
    /// encrypted with AES-256-CBC under SHA-256 of the key set by SetEncryptKey, with the random IV
    /// in the first 16 bytes. Everything runs synchronously before the callback.
    /// </summary>
    public class FileStorage : ITableStorage
    {
        static readonly FileStorage instance = new FileStorage();
        byte[] key = SHA256.HashData(Array.Empty<byte>());

        public static FileStorage GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// Files saved under one key can only be loaded under the same key.
        /// </summary>
        public void SetEncryptKey(string _key)
        {
            key = SHA256.HashData(Encoding.UTF8.GetBytes(_key ?? string.Empty));
        }

        public void Save<T>(ITableContainer<T> _table, Action<Result> _callback = null, object _parameter = null) where T : IRecordContainer, new()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                byte[] iv = RandomNumberGenerator.GetBytes(16);
                byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(JsonFormatter.Instance.ToFormattedString(_table)), iv);
                using (FileStream file = File.Create(getPath(_table)))
                {
                    file.Write(iv);
                    file.Write(cipher);
                }
            }
            _callback?.Invoke(new Result(true));
        }

        /// <summary>
        /// Replaces the rows with the file's. Without a file the table is left empty and the result
        /// succeeds; a file that can't be read (wrong key, damaged) leaves it empty and fails.
        /// </summary>
        public void Load<T>(ITableContainer<T> _table, Action<Result> _callback = null, object _parameter = null) where T : IRecordContainer, new()
        {
            Result result = new Result(true);
            _table.Clear();
            string path = getPath(_table);
            if (File.Exists(path))
            {
                try
                {
                    byte[] data = File.ReadAllBytes(path);
                    if (data.Length < 16)
                    {
                        throw new CryptographicException("file too short");
                    }
                    using (Aes aes = Aes.Create())
                    {
                        aes.Key = key;
                        string json = Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16)));
                        int counter = 0;
                        JsonParser.Instance.BuildVariable(_table, ref json, ref counter);
                    }
                }
                catch (Exception _exception) when (_exception is CryptographicException || _exception is FormatException || _exception is ArgumentException)
                {
                    _table.Clear();
                    result = new Result(false);
                }
            }
            _callback?.Invoke(result);
        }

        public void Pull<T>(ITableContainer<T> _table, Action<Result> _callback = null, object _parameter = null) where T : IRecordContainer, new()
        {
            Load(_table, _callback, _parameter);
        }

        static string getPath<T>(ITableContainer<T> _table) where T : IRecordContainer
        {
            return Path.Combine(Application.persistentDataPath, _table.Name + ".bicdb");
        }
    }
}
