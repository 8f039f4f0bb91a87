/*
 * Saves the app's four settings areas (system connection, devices, roles, stage and no-track
 * zones) as JSON files in one per-user folder, and writes and reads a combined import/export file
 * at a path the caller chooses. Save and export copy the incoming objects through helper builders,
 * which drop parts not selected by flags and AES-encrypt each camera's user name, password and MAC
 * address into Base64. Load and import run the same builders with decryption instead. All JSON
 * uses one shared options object, and all file access goes through WriteStringFile and
 * ReadStringFile. Loaders return null for missing or unparsable files, while save paths rethrow IO
 * failures and log and swallow most others.
 */
using NLog;
using RoleSettingApp.Models.States;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares
{
    /// <summary>
    /// File I/O
    /// </summary>
    public class FileIO : IFileIO
    {
        /// <summary>
        /// Class-wide NLog logger; failures in this class are reported here rather than surfaced to
        /// callers in most cases.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Singleton
        /// </summary>
        public static FileIO Instance { get; } = new FileIO();

        /// <summary>
        /// Base folder for the four fixed settings files; export and import ignore it and use the
        /// path the caller passes.
        /// </summary>
        private readonly string _directoryPath =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ExampleVendor", "MultiCameraOrchestrationControlPanel");
        //SetupDir, CommonFilesDir, InfoFileDirとは別のフォルダとした（アンインストール時の削除漏れ防止のため）

        // システム情報ファイル名
        private readonly string _systemInformationFileName = "SystemInfo.json";

        // デバイス情報ファイル名
        private readonly string _deviceSettingFileName = "DeviceInfo.json";

        // 役職情報ファイル名
        private readonly string _roleSettingFileName = "RoleInfo.json";

        // ステージ・No-Track Zone情報ファイル名
        private readonly string _stageAndNoTrackAreaSettingFileName = "StageAndNoTrackAreaInfo.json";

        // ダミー文字
        //（暗号化/複合時の長さ調整のために必要（128,196,256ビットのうち、いずれかの長さに調整））
        //（管理者を意味するURLとした）
        private readonly string _dummyName = "https://vendor.example/";

        //JsonSerializerOptions
        private readonly JsonSerializerOptions _jsonOptions = new JsonSerializerOptions();

        /// <summary>
        /// ファイルIO（コンストラクタ）
        /// </summary>
        private FileIO()
        {
            // Enums are written as camel-case names, and the second argument lets numeric enum
            // values be read back as well, so a file can hold numbers that match no defined
            // member; the role-post check on import exists for that case. This one options
            // instance is used by every serialize and deserialize call in the class, including
            // CloneByJson.
            _jsonOptions.Converters.Add(new JsonStringEnumConverter(JsonNamingPolicy.CamelCase, true));             //Enumはstringで出力
        }

        /// <summary>
        /// システム情報の出力
        /// </summary>
        /// <param name="systemInformation">システム情報</param>
        public void SaveSystemInformationToJson(SystemInformation systemInformation)
        {
            // Only IOException reaches the caller; any other exception, including an
            // UnauthorizedAccessException rethrown by WriteStringFile, is logged here and the
            // method returns normally.
            try
            {
                // Rebuilds a copy holding only address and port; if the input or its
                // ConnectionSetting is null, the helper returns null and the file then contains
                // the JSON literal null, which the loader turns back into null.
                var systeminformation = CreateSystemInformationParameters(systemInformation, true);

                WriteStringFile(_directoryPath, Path.Combine(_directoryPath, _systemInformationFileName),
                     JsonSerializer.Serialize(systeminformation, _jsonOptions));
            }
            catch (IOException e)
            {
                Logger.Error(e, "Save system information json IO error: " + e.Message);
                throw;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Save system information json error: " + e.Message);
            }
        }

        /// <summary>
        /// デバイス設定の出力
        /// </summary>
        /// <param name="deviceSetting">デバイス設定</param>
        /// <param name="doesImportCalibrationSetting">キャリブレーション設定を対象とするかどうか</param>
        public void SaveDeviceSettingToJson(DeviceSetting deviceSetting, bool doesImportCalibrationSetting)
        {
            // The stored copy always keeps both camera lists, because existDeviceSetting is passed
            // as true, with user name, password and MAC address encrypted. Position, orientation
            // and calibration are kept only when doesImportCalibrationSetting is true, and a
            // calibration result is never written. A null Cameras or OverheadCameras list makes
            // the helper return null, so the file then holds null.
            try
            {
                var devicesetting = EncryptDecryptDeviceSettingParameters(deviceSetting, true, doesImportCalibrationSetting, true);
                WriteStringFile(_directoryPath, Path.Combine(_directoryPath, _deviceSettingFileName),
                    JsonSerializer.Serialize(devicesetting, _jsonOptions));
            }
            catch (IOException e)
            {
                Logger.Error(e, "Save device setting json IO error: " + e.Message);
                throw;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Save device setting json error: " + e.Message);
            }
        }

        /// <summary>
        /// 役職設定の出力
        /// </summary>
        /// <param name="roleSetting">役職設定</param>
        public void SaveRoleSettingToJson(RoleSetting roleSetting)
        {
            try
            {
                // Written as given, with no copy, filtering or encryption, unlike the system and
                // device files.
                WriteStringFile(_directoryPath, Path.Combine(_directoryPath, _roleSettingFileName),
                    JsonSerializer.Serialize(roleSetting, _jsonOptions));
            }
            catch (IOException e)
            {
                Logger.Error(e, "Save role setting json IO error: " + e.Message);
                throw;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Save role setting json error: " + e.Message);
            }
        }

        /// <summary>
        /// ステージ・No-Track Zone設定の出力
        /// </summary>
        /// <param name="calibrationSetting">ステージ・No-Track Zone設定</param>
        public void SaveStageAndNoTrackAreaSettingToJson(StageAndNoTrackAreaSetting calibrationSetting)
        {
            try
            {
                // Serialized as given, like the role file; the same IOException-only rethrow
                // applies.
                WriteStringFile(_directoryPath, Path.Combine(_directoryPath, _stageAndNoTrackAreaSettingFileName),
                    JsonSerializer.Serialize(calibrationSetting, _jsonOptions));
            }
            catch (IOException e)
            {
                Logger.Error(e, "Save calibration setting json IO error: " + e.Message);
                throw;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Save calibration setting json error: " + e.Message);
            }
        }

        /// <summary>
        /// エクスポートファイルの出力
        /// </summary>
        /// <param name="outputPath">出力先パス</param>
        /// <param name="config">設定</param>
        public void ExportConfigToJson(string outputPath, ImportExportConfig config)
        {
            // Built before the try, so an exception here, such as a null config, reaches the
            // caller unlogged. Each section is copied only when its flag is set and its source is
            // present; otherwise an empty default instance is written, so the file has every
            // section. Device data gets the same encryption as SaveDeviceSettingToJson, with
            // ExistCaibrationSetting deciding whether positions, orientations and calibration are
            // kept. The system section can still end up null when its ConnectionSetting is
            // missing.
            var expConfig = new ImportExportConfig
            {
                //エクスポートデータの有無
                ExistSystemInformation = config.ExistSystemInformation,
                ExistRoleSetting = config.ExistRoleSetting,
                ExistDeviceSetting = config.ExistDeviceSetting,
                ExistCaibrationSetting = config.ExistCaibrationSetting,
                ExistStageNoTrackAreaSetting = config.ExistStageNoTrackAreaSetting,

                //システム情報ファイル
                SystemInformation = (config.ExistSystemInformation && config.SystemInformation != null) ? CreateSystemInformationParameters(config.SystemInformation, config.ExistSystemInformation) : new SystemInformation(),

                //デバイス情報ファイル
                DeviceSetting = (config.ExistDeviceSetting && config.DeviceSetting != null) ? EncryptDecryptDeviceSettingParameters(config.DeviceSetting, config.ExistDeviceSetting, config.ExistCaibrationSetting, true) : new DeviceSetting(),

                //役職情報ファイル
                RoleSetting = (config.ExistRoleSetting && config.RoleSetting != null) ? config.RoleSetting : new RoleSetting(),

                //ステージ・No-Track Zone情報設定ファイル
                StageAndNoTrackAreaSetting = (config.ExistStageNoTrackAreaSetting && config.StageAndNoTrackAreaSetting != null) ? config.StageAndNoTrackAreaSetting : new StageAndNoTrackAreaSetting()
            };

            // Unlike the per-file save methods, export rethrows UnauthorizedAccessException as
            // well as IOException, so a caller can report a protected destination; other failures
            // are only logged.
            try
            {
                // The target folder is taken from the output path and created if it is missing.
                WriteStringFile(Path.GetDirectoryName(outputPath), outputPath, JsonSerializer.Serialize(expConfig, _jsonOptions));
            }
            catch (IOException e)
            {
                Logger.Error(e, "Export config json IO error: " + e.Message);
                throw;
            }
            catch (UnauthorizedAccessException e)
            {
                Logger.Error(e, "Export config json UnauthorizedAccessException error: " + e.Message);
                throw;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Export config json error: " + e.Message);
            }
        }

        /// <summary>
        /// システム情報の読み込み
        /// </summary>
        /// <returns>システム情報</returns>
        public SystemInformation LoadSystemInformationFromJson()
        {
            // ReadStringFile runs outside the try, so a read failure on an existing file
            // propagates to the caller; a missing file gives null and is only logged at Info
            // level.
            var jsonString = ReadStringFile(Path.Combine(_directoryPath, _systemInformationFileName));

            SystemInformation systemInformation = null;

            if (jsonString != null)
            {
                try
                {
                    // The parsed object goes through the same builder used on save, which keeps
                    // only address and port and returns null when ConnectionSetting is absent.
                    var systeminformation = JsonSerializer.Deserialize<SystemInformation>(jsonString, _jsonOptions);

                    systemInformation = CreateSystemInformationParameters(systeminformation, true);
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Load system information json error: " + e.Message);
                }
            }
            else
            {
                Logger.Info("Not exist system information json");
            }

            return systemInformation;
        }

        /// <summary>
        /// デバイス設定の読み込み
        /// </summary>
        /// <param name="doesImportCalibrationSetting">キャリブレーション設定を対象とするかどうか</param>
        /// <returns>デバイス設定</returns>
        public DeviceSetting LoadDeviceSettingFromJson(bool doesImportCalibrationSetting)
        {
            var jsonString = ReadStringFile(Path.Combine(_directoryPath, _deviceSettingFileName));

            DeviceSetting deviceSetting = null;

            if (jsonString != null)
            {
                try
                {
                    var devicesetting = JsonSerializer.Deserialize<DeviceSetting>(jsonString, _jsonOptions);

                    // Decrypts user name, password and MAC address of each camera; with
                    // doesImportCalibrationSetting false, positions, orientations and calibration
                    // are discarded even if the file has them. An exception while parsing or
                    // building is logged and null is returned.
                    deviceSetting = EncryptDecryptDeviceSettingParameters(devicesetting, true, doesImportCalibrationSetting, false);
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Load device setting json error: " + e.Message);
                }
            }
            else
            {
                Logger.Info("Not exist device setting json");
            }

            return deviceSetting;
        }

        /// <summary>
        /// 役職設定の読み込み
        /// </summary>
        /// <returns>役職設定</returns>
        public RoleSetting LoadRoleSettingFromJson()
        {
            var jsonString = ReadStringFile(Path.Combine(_directoryPath, _roleSettingFileName));

            RoleSetting roleSetting = null;

            if (jsonString != null)
            {
                try
                {
                    // Returned as parsed with no further checks; unlike import, undefined role
                    // posts are not rejected here.
                    roleSetting = JsonSerializer.Deserialize<RoleSetting>(jsonString, _jsonOptions);
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Load role setting json error: " + e.Message);
                }
            }
            else
            {
                Logger.Info("Not exist role setting json");
            }

            return roleSetting;
        }

        /// <summary>
        /// ステージ・No-Track Zone設定の読み込み
        /// </summary>
        /// <returns>ステージ・No-Track Zone設定</returns>
        public StageAndNoTrackAreaSetting LoadStageAndNoTrackAreaSettingFromJson()
        {
            var jsonString = ReadStringFile(Path.Combine(_directoryPath, _stageAndNoTrackAreaSettingFileName));

            StageAndNoTrackAreaSetting calibrationSetting = null;

            if (jsonString != null)
            {
                try
                {
                    // A parse failure is logged and leaves the result null, the same as a missing
                    // file.
                    calibrationSetting = JsonSerializer.Deserialize<StageAndNoTrackAreaSetting>(jsonString, _jsonOptions);
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Load stage and no track areas setting json error: " + e.Message);
                }
            }
            else
            {
                Logger.Info("Not exist stage and no track areas setting json");
            }

            return calibrationSetting;
        }

        /// <summary>
        /// エクスポートファイルの読み込み
        /// </summary>
        /// <param name="inputFilePath">インポート対象のファイルパス</param>
        /// <returns>インポート・エクスポートファイルのパラメータ</returns>
        public ImportExportConfig LoadImportFileFromJson(string inputFilePath)
        {
            // Each of the four early exits returns null: missing file, unparsable JSON, a JSON
            // null, or an undefined role post.
            var jsonString = ReadStringFile(inputFilePath);
            if (jsonString == null)
            {
                return null;
            }

            ImportExportConfig imp;

            try
            {
                imp = JsonSerializer.Deserialize<ImportExportConfig>(jsonString, _jsonOptions);
            }
            catch (Exception e)
            {
                Logger.Error(e, "LoadImportFileFromJson() failed.(" + inputFilePath + "):" + e.Message);
                return null;
            }

            // Deserialize returns null when the file holds the JSON literal null; without this
            // check the flag reads below would fail.
            if (imp == null)
            {
                Logger.Error("LoadImportFileFromJson() failed.(" + inputFilePath + ")");
                return null;
            }

            //役職がエクスポート対象の場合、Undefinedの役職がないかチェックを行う
            if (imp.ExistRoleSetting)
            {
                if (imp.RoleSetting?.Roles != null)
                {
                    // Because numeric enum values are accepted on read, a post written as a number
                    // such as 99 that names no RolePost member can get through parsing;
                    // Enum.IsDefined catches it and the whole file is rejected. The check runs
                    // only when ExistRoleSetting is true.
                    if (imp.RoleSetting.Roles.Where(r => Enum.IsDefined(typeof(RolePost), r.Post) == false).Any())
                    {
                        Logger.Error("LoadImportFileFromJson() failed.(" + inputFilePath + "):Undefined post are assigned.");
                        return null;
                    }
                }
            }

            // System information is rebuilt and device credentials are decrypted only when their
            // flags are set; otherwise those sections are null. RoleSetting and
            // StageAndNoTrackAreaSetting are returned exactly as parsed whatever their flags say,
            // so callers must consult the Exist flags before using them. A flagged device section
            // whose Cameras or OverheadCameras list is missing comes back null.
            return new ImportExportConfig
            {
                ExistSystemInformation = imp.ExistSystemInformation,
                ExistDeviceSetting = imp.ExistDeviceSetting,
                ExistCaibrationSetting = imp.ExistCaibrationSetting,
                ExistRoleSetting = imp.ExistRoleSetting,
                ExistStageNoTrackAreaSetting = imp.ExistStageNoTrackAreaSetting,
                SystemInformation = imp.ExistSystemInformation ? CreateSystemInformationParameters(imp.SystemInformation, imp.ExistSystemInformation) : null,
                DeviceSetting = imp.ExistDeviceSetting ? EncryptDecryptDeviceSettingParameters(imp.DeviceSetting, imp.ExistDeviceSetting, imp.ExistCaibrationSetting, false) : null,
                RoleSetting = imp.RoleSetting,
                StageAndNoTrackAreaSetting = imp.StageAndNoTrackAreaSetting
            };
        }

        /// <summary>
        /// ファイル書き出し
        /// </summary>
        internal void WriteStringFile(string outputDirectoryPath, string outputFilePath, string outputItem)
        {
            // Both paths are logged before any work so a failed write can be traced to its target.
            // The directory is created outside the try, so a failure there propagates without the
            // path being logged again.
            Logger.Info("Write file: " + outputDirectoryPath + ", " + outputFilePath);

            //ディレクトリが存在しない場合は作成する
            CreateSettingFileDirectory(outputDirectoryPath);

            //ファイルに設定を書き込む
            try
            {
                // FileMode.Create truncates an existing file, so each save replaces the whole
                // previous content; WriteLine adds a trailing newline after the JSON.
                using (var fs = new FileStream(outputFilePath, FileMode.Create))
                using (var sw = new StreamWriter(fs))
                {
                    sw.WriteLine(outputItem);
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                // The exception filter means only IO and access errors are logged with the file
                // path and rethrown; any other exception propagates unlogged.
                Logger.Error(e, outputFilePath);
                throw;
            }
        }

        /// <summary>
        /// 列挙型の値がnullまたは未定義かを判定する
        /// </summary>
        /// <typeparam name="T">列挙型（nullable可）</typeparam>
        /// <param name="input">判定する値</param>
        /// <returns>nullまたは未定義の場合true</returns>
        private bool IsNullOrUndefined<T>(T input)
        {
            // For T = E? with E an enum, a null input returns true at once; otherwise the
            // underlying E is used, because Enum.IsDefined needs the enum type and not its
            // Nullable form, and the boxed value already holds a plain E. T must be an enum or
            // nullable enum, or Enum.IsDefined throws ArgumentException.
            if (input == null)
            {
                return true;
            }

            Type type = typeof(T);
            //nullable この場合はnull許容の場合はここ
            if (IsNullable(type))
            {
                type = Nullable.GetUnderlyingType(type);  //継続してundefindチェックするためにはnullableの型を取得する
            }

            if (!Enum.IsDefined(type, input))   //指定した型にそんな値ある？
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// nullableかの変数かの判定を行う
        /// </summary>
        /// <param name="t">変数か</param>
        /// <returns>bool</returns>
        private bool IsNullable(Type t)
        {
            // GetUnderlyingType returns null for any type that is not Nullable<>, so this is true
            // only for nullable value types such as int?.
            return Nullable.GetUnderlyingType(t) != null;
        }

        /// <summary>
        /// カメラパラメータの作成と暗号化
        /// </summary>
        /// <param name="camera">元のカメラ</param>
        /// <param name="isEncrypt">暗号化する場合true、復号する場合false</param>
        /// <param name="existCalibrationSetting">キャリブレーション設定を対象とするかどうか</param>
        /// <returns>作成したカメラ</returns>
        private Camera CreateCamera(Camera camera, bool isEncrypt, bool existCalibrationSetting)
        {
            // Builds a new Camera rather than editing the input, so the caller's objects keep
            // their plain or encrypted values. Only UserName, Password and MacAddress are
            // transformed; Address, IsGuest, PortNo and ModelName are copied unchanged, and a
            // missing connection block stays null.
            var cam = new Camera()
            {
                Id = camera.Id,
                DeviceType = camera.DeviceType,
                CameraConnectionInformation = camera.CameraConnectionInformation != null ? new ConnectionInformation
                {
                    Address = camera.CameraConnectionInformation.Address,
                    IsGuest = camera.CameraConnectionInformation.IsGuest,
                    PortNo = camera.CameraConnectionInformation.PortNo,
                    UserName = isEncrypt ? EncryptStringToBase64(camera.CameraConnectionInformation.UserName) : DecryptBase64ToString(camera.CameraConnectionInformation.UserName),
                    Password = isEncrypt ? EncryptStringToBase64(camera.CameraConnectionInformation.Password) : DecryptBase64ToString(camera.CameraConnectionInformation.Password),
                    MacAddress = isEncrypt ? EncryptStringToBase64(camera.CameraConnectionInformation.MacAddress) : DecryptBase64ToString(camera.CameraConnectionInformation.MacAddress),
                    ModelName = camera.CameraConnectionInformation.ModelName
                } : null,                                                                                       //nullの場合はnullを返す
            };

            //キャリブレーションの場合に中身がなかったら変換もしない
            cam.Position = existCalibrationSetting ? camera.Position : null;
            // Together with Position above, orientation is nulled when calibration is not
            // selected, while VirtualCameraId is copied in every case.
            cam.Orientation = existCalibrationSetting ? camera.Orientation : null;
            cam.VirtualCameraId = camera.VirtualCameraId;
            return cam;
        }

        /// <summary>
        /// ファイルを読み込む
        /// </summary>
        /// <param name="inputPath">読み込むファイルのパス</param>
        /// <returns>ファイルの内容（ファイルがない場合はnull）</returns>
        private string ReadStringFile(string inputPath)
        {
            // Returns null when the file does not exist, which every loader treats as no saved
            // data; File.Exists also reports false for a null or invalid path. Errors while
            // opening or reading an existing file are not caught here.
            Logger.Info("Read file: " + inputPath);
            // ファイルから読み取る
            string jsonString = null;

            if (File.Exists(inputPath))
            {
                using (var sr = new StreamReader(inputPath))
                {
                    jsonString = sr.ReadToEnd();
                }
            }

            return jsonString;
        }

        /// <summary>
        /// 設定ファイル用のディレクトリ作成
        /// </summary>
        /// <param name="directoryPath">作成するディレクトリのパス</param>
        private void CreateSettingFileDirectory(string directoryPath)
        {
            //ディレクトリが存在しない場合は作成する
            if (!Directory.Exists(directoryPath))
            {
                // CreateDirectory also creates any missing parent folders, so the nested vendor
                // and application folders appear on the first save.
                Directory.CreateDirectory(directoryPath);
            }
        }

        /// <summary>
        /// システム設定を出力
        /// </summary>
        /// <param name="systemInformation">システム情報</param>
        /// <param name="existSystemInformation">包含するかどうか</param>
        /// <returns>システム設定</returns>
        private SystemInformation CreateSystemInformationParameters(SystemInformation systemInformation, bool existSystemInformation)
        {
            // Returns null when there is nothing to copy. With existSystemInformation false, the
            // result is an empty SystemInformation whose ConnectionSetting is null, though each
            // call site here reaches this method with the flag true.
            if (systemInformation?.ConnectionSetting == null)
            {
                Logger.Error("CreateSystemInformationParameters() failed.():System setting is null.");
                return null;
            }
            return new SystemInformation
            {
                ConnectionSetting = existSystemInformation == false ? null : CreateConnectionSetting(systemInformation.ConnectionSetting),
            };
        }

        /// <summary>
        /// システム設定を出力
        /// </summary>
        /// <param name="connectionSetting">システム設定</param>
        /// <returns>システム設定</returns>
        private SystemConnection CreateConnectionSetting(SystemConnection connectionSetting)
        {
            // Only Address and PortNo are copied into the new object, so nothing else from the
            // source connection reaches a file or a loader.
            return new SystemConnection()
            {
                Address = connectionSetting.Address,
                PortNo = connectionSetting.PortNo,
            };
        }

        /// <summary>
        /// デバイス設定を出力
        /// </summary>
        /// <param name="deviceSetting">デバイス設定</param>
        /// <param name="existDeviceSetting">デバイス設定を対象とするかどうか</param>
        /// <param name="existCalibrationSetting">キャリブレーション設定を対象とするかどうか</param>
        /// <param name="isEncrypt">暗号化する場合true、復号する場合false</param>
        /// <returns>デバイス設定</returns>
        private DeviceSetting EncryptDecryptDeviceSettingParameters(DeviceSetting deviceSetting, bool existDeviceSetting, bool existCalibrationSetting, bool isEncrypt)
        {
            // Cameras and OverheadCameras must both be non-null or the whole setting becomes null;
            // McoCameras may be null and is passed through by reference, neither copied nor
            // encrypted.
            if (deviceSetting?.Cameras == null || deviceSetting?.OverheadCameras == null)
            {
                Logger.Error("EncryptDecryptDeviceSettingParameters() failed.():Device setting is null.");
                return null;
            }
            // Camera lists are rebuilt element by element through CreateCamera, so isEncrypt
            // decides whether the three credential fields are encrypted or decrypted.
            var devicesetting = new DeviceSetting
            {
                Cameras = existDeviceSetting == false ? null : deviceSetting.Cameras.Select(c => CreateCamera(c, isEncrypt, existCalibrationSetting)).ToList(),
                McoCameras = existDeviceSetting == false ? null : deviceSetting.McoCameras,
                OverheadCameras = existDeviceSetting == false ? null : deviceSetting.OverheadCameras.Select(c => CreateCamera(c, isEncrypt, existCalibrationSetting)).ToList(),
                Calibration = existCalibrationSetting == false ? null : CloneByJson(deviceSetting.Calibration)
            };

            if (devicesetting.Calibration != null)
            {
                // Calibration is a JSON clone, so clearing its result never alters the caller's
                // DeviceSetting; without the clone, every save would erase the in-memory
                // calibration result.
                devicesetting.Calibration.CalibrationResult = null; // キャリブレーション結果を無くす
            }

            return devicesetting;
        }

        // JSON経由で複製する
        private T CloneByJson<T>(T source)
        {
            // Round-trips the object through JSON with the shared options to get an independent
            // deep copy; members the serializer skips are lost, and a null source gives null.
            return JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(source, _jsonOptions), _jsonOptions);
        }

        // 暗号化の処理
        private string EncryptStringToBase64(string input)
        {
            // Null and empty input both map to an empty string, so blank credentials are stored as
            // blank rather than as ciphertext.
            if (string.IsNullOrEmpty(input))
            {
                return string.Empty;
            }

            string result = string.Empty;

            try
            {
                var crypt = Aes.Create();
                // Zero padding fills the last block with zero bytes; for example, a 5-byte input
                // becomes one 16-byte block, which is 24 Base64 characters. Decryption later trims
                // those zeros.
                crypt.Padding = PaddingMode.Zeros;
                // For AES the smallest legal key size and block size are both 128 bits, giving a
                // 16-byte key and a 16-byte IV.
                crypt.KeySize = crypt.LegalKeySizes[0].MinSize;
                crypt.BlockSize = crypt.LegalBlockSizes[0].MinSize;
                byte[] bsKey = new byte[crypt.KeySize / 8];
                byte[] bsIV = new byte[crypt.BlockSize / 8];

                // The builder's capacity has no effect on the text, which is _dummyName unchanged.
                StringBuilder sbDummyName = new StringBuilder(_dummyName, 32);
                // Key and IV are both filled from the leading bytes of the UTF-8 encoding of
                // _dummyName, so DecryptBase64ToString derives the same pair and can reverse this
                // output; the name must encode to at least 16 bytes or Array.Copy throws.
                Array.Copy(Encoding.UTF8.GetBytes(sbDummyName.ToString()), bsKey, crypt.KeySize / 8);
                Array.Copy(Encoding.UTF8.GetBytes(sbDummyName.ToString()), bsIV, crypt.BlockSize / 8);

                crypt.Key = bsKey;
                crypt.IV = bsIV;

                var memoryStream = new MemoryStream();
                // The StreamWriter writes UTF-8 text into the CryptoStream, which encrypts it into
                // the memory stream.
                var cryptStream = new CryptoStream(memoryStream, crypt.CreateEncryptor(), CryptoStreamMode.Write);

                var encryptWriter = new StreamWriter(cryptStream);
                try
                {
                    encryptWriter.Write(input);
                    encryptWriter.Flush();
                }
                catch (Exception)
                {
                    // 調整しているので実害がないため、原則握りつぶす
                }
                finally
                {
                    // Closing the CryptoStream writes the final padded block, so only after this
                    // does the memory stream hold the full ciphertext; MemoryStream.ToArray still
                    // works after Close, so the Base64 text is taken last.
                    cryptStream.Close();
                    memoryStream.Close();

                    result = Convert.ToBase64String(memoryStream.ToArray());
                }
            }
            catch (CryptographicException error)
            {
                // On a cryptographic failure the result stays empty, so an empty string is stored
                // in place of the value.
                Logger.Error(error, "A Cryptographic error occurred: " + error.Message);
            }

            return result;
        }

        // 複合化の処理
        private string DecryptBase64ToString(string input)
        {
            // Null maps to an empty string; invalid Base64 is logged and also yields empty, so a
            // damaged field loads as blank instead of failing the whole load.
            if (input == null)
            {
                return string.Empty;
            }

            string result = string.Empty;

            byte[] encryptedBytes;

            try
            {
                encryptedBytes = Convert.FromBase64String(input);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "A base64 convert error occurred: " + ex.Message);
                return string.Empty;
            }

            try
            {
                var crypt = Aes.Create();
                crypt.Padding = PaddingMode.Zeros;
                crypt.KeySize = crypt.LegalKeySizes[0].MinSize;
                crypt.BlockSize = crypt.LegalBlockSizes[0].MinSize;
                byte[] bsKey = new byte[crypt.KeySize / 8];
                byte[] bsIV = new byte[crypt.BlockSize / 8];

                StringBuilder sbDummyName = new StringBuilder(_dummyName, 32);
                Array.Copy(Encoding.UTF8.GetBytes(sbDummyName.ToString()), bsKey, crypt.KeySize / 8);
                Array.Copy(Encoding.UTF8.GetBytes(sbDummyName.ToString()), bsIV, crypt.BlockSize / 8);

                crypt.Key = bsKey;
                crypt.IV = bsIV;

                var memoryStream = new MemoryStream(encryptedBytes);
                memoryStream.Position = 0;
                // In read mode the CryptoStream pulls ciphertext from the memory stream and
                // decrypts it as the reader consumes it.
                var cryptStream = new CryptoStream(memoryStream, crypt.CreateDecryptor(), CryptoStreamMode.Read);

                using (var decryptReader = new StreamReader(cryptStream))
                {
                    try
                    {
                        cryptStream.Flush();
                        // Any exception while reading is swallowed and leaves result as it was,
                        // which is normally empty.
                        result = decryptReader.ReadToEnd();
                    }
                    catch (Exception)
                    {
                        // 調整しているので実害がないため、原則握りつぶす
                    }
                    finally
                    {
                        decryptReader.Close();
                        cryptStream.Close();
                        memoryStream.Close();
                    }
                }
            }
            catch (CryptographicException error)
            {
                Logger.Error(error, "A Cryptographic error occurred: " + error.Message);
            }

            // Removes the zero padding added on encryption, which decodes as trailing NUL
            // characters; Trim also strips NULs at the start, so decrypted text never begins or
            // ends with one.
            return result.Trim('\0');
        }
    }
}
