/*
 * Stores values in one file at caller-chosen byte offsets: objects as blocks of a 4-byte length
 * followed by UTF-8 JSON, and plain 64-bit numbers as 8 raw bytes. Every call opens the file on
 * its own with no sharing, seeks to the offset and closes it again, so callers must track where
 * each block starts, using the byte count Write returns. Failures are logged rather than thrown,
 * and reads then yield default or 0.
 */
using DocumentServicesClient.Utilities;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace DocumentServicesExportAll.Services
{
    public class PersistedDataFile
    {
        private static readonly ILog _logger = LogManager.GetLogger("PersistedDataFile");

        private readonly string _filePath;

        public PersistedDataFile(string filePath)
        {
            _filePath = filePath;
        }

        /// <summary>
        /// Reads go through ItemJsonConvertor; writes, below, use camelCase names and omit null
        /// properties.
        /// </summary>
        private readonly JsonSerializerSettings _jsonReadSettings = new JsonSerializerSettings()
        {
            Converters = new JsonConverter[] { new ItemJsonConvertor() }
        };

        private readonly JsonSerializerSettings _jsonWriteSettings = new JsonSerializerSettings()
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            NullValueHandling = NullValueHandling.Ignore,
        };

        public bool Exists => File.Exists(_filePath);

        /// <summary>
        /// Returns default when the file is missing, when fewer than 4 header bytes or fewer than
        /// the declared length remain after offset, or on any exception.
        /// </summary>
        public async Task<T> Read<T>(long offset)
        {
            if (!Exists) return default;

            try
            {
                using (var fs = File.Open(_filePath, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    fs.Seek(offset, SeekOrigin.Begin);

                    var sizeBuffer = new byte[4];
                    var bytesRead = await fs.ReadAsync(sizeBuffer, 0, sizeBuffer.Length);

                    if (sizeBuffer.Length == bytesRead)
                    {
                        // The length uses BitConverter's machine byte order, the same order Write
                        // uses for the header.
                        var blockSize = BitConverter.ToInt32(sizeBuffer, 0);

                        var buf = new byte[blockSize];
                        bytesRead = await fs.ReadAsync(buf, 0, buf.Length);

                        if (buf.Length == bytesRead)
                        {
                            var str = Encoding.UTF8.GetString(buf);

                            return JsonConvert.DeserializeObject<T>(str, _jsonReadSettings);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Error($"Failed to read file: {_filePath}", e);
            }

            return default;
        }

        /// <summary>
        /// Returns 0 when the file is missing or on an exception, so a stored 0 and a failed read
        /// give the same result.
        /// </summary>
        public async Task<long> ReadLong(long offset)
        {
            if (!Exists) return 0;

            try
            {
                using (var fs = File.Open(_filePath, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    fs.Seek(offset, SeekOrigin.Begin);

                    var valueBuffer = new byte[8];
                    await fs.ReadAsync(valueBuffer, 0, valueBuffer.Length);

                    return BitConverter.ToInt64(valueBuffer, 0);
                }

            }
            catch (Exception e)
            {
                _logger.Error($"Failed to read long from file: {_filePath}", e);
            }

            return 0;
        }

        /// <summary>
        /// Returns the bytes written from offset, the 4-byte header plus the JSON bytes: 100 bytes
        /// of JSON at offset 8 returns 104, so the next block goes at 112. On an exception it
        /// returns 0, or 4 if only the header got written.
        /// </summary>
        public async Task<int> Write<T>(long offset, T data, bool deleteIfExists = false)
        {
            var bytesWritten = 0;

            try
            {
                // deleteIfExists starts a new file; otherwise OpenOrCreate keeps existing
                // contents, and the block overwrites bytes from offset on, leaving any later bytes
                // in place.
                if (deleteIfExists && Exists)
                {
                    File.Delete(_filePath);
                }

                using (var fs = File.Open(_filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
                {
                    var str = JsonConvert.SerializeObject(data, _jsonWriteSettings);
                    var strBuffer = Encoding.UTF8.GetBytes(str);

                    // Write block size:
                    var blockSize = BitConverter.GetBytes(strBuffer.Length);
                    var beginPos = fs.Seek(offset, SeekOrigin.Begin);
                    fs.Write(blockSize, 0, blockSize.Length);
                    bytesWritten += blockSize.Length;

                    // Write the data:
                    await fs.WriteAsync(strBuffer, 0, strBuffer.Length);
                    bytesWritten = (int)(fs.Position - beginPos);
                }
            }
            catch (Exception e)
            {
                _logger.Error($"Failed to save gathered data to file: {_filePath}", e);
            }

            return bytesWritten;
        }

        /// <summary>
        /// Writes synchronously and returns a completed task; the 8 bytes use BitConverter's
        /// machine byte order, matching ReadLong.
        /// </summary>
        public Task WriteLong(long offset, long value, bool deleteIfExists = false)
        {
            try
            {
                if (deleteIfExists && Exists)
                {
                    File.Delete(_filePath);
                }

                using (var fs = File.Open(_filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
                {
                    var valueBuffer = BitConverter.GetBytes(value);

                    fs.Seek(offset, SeekOrigin.Begin);
                    fs.Write(valueBuffer, 0, valueBuffer.Length);
                }

            }
            catch (Exception e)
            {
                _logger.Error($"Failed to write long to file: {_filePath}", e);
            }

            return Task.CompletedTask;
        }
    }
}
