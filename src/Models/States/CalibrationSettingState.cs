/*
 * Holds calibration data, the stage and four no-track areas, a separate ModStage and
 * ModNoTrackAreas pair, and flags recording whether they differ. The copy constructor passes the
 * same object references to the new state, NormalizeNoTrackAreas completes an area list to Ids 1
 * through 4, and the two DiffSetting overloads detect changes by comparing compact camelCase JSON
 * produced with one shared options object.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RoleSettingApp.Models.States
{
    public class CalibrationSettingState
    {
        public CalibrationSettingState()
        {
        }

        /// <summary>
        /// Assigns references, so Calibration, both stages and all area lists are shared with the
        /// source, not duplicated; a null source keeps every default.
        /// </summary>
        public CalibrationSettingState(RoleSettingApp.Models.States.CalibrationSettingState instance)
        {
            if (instance is not null)
            {
                IsCalibrationTabVisible = instance.IsCalibrationTabVisible;
                IsCameraMeasurementDialogOpened = instance.IsCameraMeasurementDialogOpened;
                Stage = instance.Stage;
                NoTrackAreas = instance.NoTrackAreas;
                IsOverheadCamera = instance.IsOverheadCamera;
                Stage = instance.Stage;
                NoTrackAreas = instance.NoTrackAreas;
                HasDifference = instance.HasDifference;
                StageHasDifference = instance.StageHasDifference;
                ModStage = instance.ModStage;
                ModNoTrackAreas = instance.ModNoTrackAreas;
                Calibration = instance.Calibration;
            }
        }

        public RoleSettingApp.Models.States.Calibration Calibration { get; set; } = new();

        public bool IsCalibrationTabVisible { get; set; }

        public bool IsCameraMeasurementDialogOpened { get; set; }

        public RoleSettingApp.Models.States.Stage Stage { get; set; } = new RoleSettingApp.Models.States.Stage();

        /// <summary>
        /// Starts as four default areas with Ids 1 to 4.
        /// </summary>
        public System.Collections.Generic.List<RoleSettingApp.Models.States.NoTrackArea> NoTrackAreas { get; set; } = System.Linq.Enumerable.Range(1, 4).Select(id => new RoleSettingApp.Models.States.NoTrackArea { Id = id }).ToList();

        public bool IsOverheadCamera { get; set; } = false;

        public bool HasDifference { get; set; } = false;

        public bool StageHasDifference { get; set; } = false;

        public RoleSettingApp.Models.States.Stage ModStage { get; set; } = new RoleSettingApp.Models.States.Stage();

        /// <summary>
        /// Same defaults as NoTrackAreas but a separately built list.
        /// </summary>
        public System.Collections.Generic.List<RoleSettingApp.Models.States.NoTrackArea> ModNoTrackAreas { get; set; } = System.Linq.Enumerable.Range(1, 4).Select(id => new RoleSettingApp.Models.States.NoTrackArea { Id = id }).ToList();

        /// <summary>
        /// Copies the input (null gives an empty list), adds a default area for each missing Id
        /// from 1 to 4 and returns the result sorted by Id; the input list itself is not changed,
        /// and other or duplicate Ids stay. Example: Ids 3 and 7 give 1, 2, 3, 4, 7, where 1, 2 and
        /// 4 are new.
        /// </summary>
        public static List<RoleSettingApp.Models.States.NoTrackArea> NormalizeNoTrackAreas(IEnumerable<RoleSettingApp.Models.States.NoTrackArea>? areas)
        {
            var list = areas?.ToList() ?? new List<RoleSettingApp.Models.States.NoTrackArea>();
            for (int id = 1; id <= 4; id++)
            {
                if (!list.Any(a => a.Id == id))
                {
                    list.Add(new RoleSettingApp.Models.States.NoTrackArea { Id = id });
                }
            }

            return list.OrderBy(a => a.Id).ToList();
        }

        /// <summary>
        /// IgnoreCycles writes a reference that would close a cycle as null instead of throwing;
        /// camelCase naming is why the key stripped below is calibrationResult.
        /// </summary>
        private static System.Text.Json.JsonSerializerOptions _option = new()
        {
            WriteIndented = false,
            PropertyNamingPolicy = System.Text.Json.JsonNamingPolicy.CamelCase,
            ReferenceHandler = System.Text.Json.Serialization.ReferenceHandler.IgnoreCycles,
        };
        /// <summary>
        /// Returns true when the values differ: the same reference, including both null, gives
        /// false and exactly one null gives true. Otherwise both become JSON trees, every
        /// calibrationResult key is removed at any depth, and the compact texts are compared
        /// ordinally, so values differing only under calibrationResult count as unchanged.
        /// </summary>
        public bool DiffSetting<T>(T? obj1, T? obj2)
        {
            if (ReferenceEquals(obj1, obj2)) return false;
            if (obj1 is null || obj2 is null) return true;
            var node1 = System.Text.Json.JsonSerializer.SerializeToNode(obj1, _option);
            var node2 = System.Text.Json.JsonSerializer.SerializeToNode(obj2, _option);

            Zeroing<T>(node1);
            Zeroing<T>(node2);

            string str1 = node1?.ToJsonString(_option) ?? "null";
            string str2 = node2?.ToJsonString(_option) ?? "null";

            return !str1.Equals(str2, StringComparison.Ordinal);

            static void Zeroing<T>(System.Text.Json.Nodes.JsonNode? node)
            {
                if (node is System.Text.Json.Nodes.JsonObject obj)
                {
                    obj.Remove("calibrationResult");

                    foreach (var kv in obj.ToList())
                    {
                        Zeroing<T>(kv.Value);
                    }
                }
                else if (node is System.Text.Json.Nodes.JsonArray arr)
                {
                    foreach (var item in arr)
                    {
                        Zeroing<T>(item);
                    }
                }
            }
        }

        /// <summary>
        /// Orders both lists by Id before serializing, so the same areas in order 2, 1 and 1, 2
        /// compare equal; nulls are handled as in the generic overload.
        /// </summary>
        public bool DiffSetting(List<RoleSettingApp.Models.States.NoTrackArea>? areas1, List<RoleSettingApp.Models.States.NoTrackArea>? areas2)
        {
            if (ReferenceEquals(areas1, areas2)) return false;
            if (areas1 is null || areas2 is null) return true;

            string str1 = System.Text.Json.JsonSerializer.Serialize(areas1.OrderBy(a => a.Id), _option);
            string str2 = System.Text.Json.JsonSerializer.Serialize(areas2.OrderBy(a => a.Id), _option);

            return !str1.Equals(str2, StringComparison.Ordinal);
        }
    }
}
