/*
 * Drop-down item types that each wrap an optional enum value and supply its display text through
 * ToString. They come in two pairs, base points and compositions, and within each pair the
 * variants differ only in the resources chosen for some members. The Trim base-point variant uses
 * the mainTargetLeftTrim and mainTargetRightTrim texts. The follower-composition variant uses the
 * faceDirection text where ObservableRoleDetailComposition uses faceDirectionTrim. In all four
 * types, a null or undefined value gives an empty string.
 */
using Prism.Commands;
using Prism.Mvvm;
using RoleSettingApp.Models.States;
using System;

namespace RoleSettingApp.ViewModels {
    public class ObservableRoleDetailBasePoint : BindableBase {
        public BasePoint? Value { get; set; }

        public override string ToString() {
            // Enum.IsDefined turns away numbers cast into the enum that name no member, for
            // example (BasePoint)99, so they show as empty before reaching the switch.
            return ((this.Value == null) || (!Enum.IsDefined(this.Value!.Value)))
                ? string.Empty
                : this.Value switch {
                    BasePoint.StageLeftEnd => Properties.Resources.fromStageLeftEnd,
                    BasePoint.MainTargetLeft => Properties.Resources.mainTargetLeft,
                    BasePoint.MainTargeRight => Properties.Resources.mainTargetRight,
                    BasePoint.StageRightEnd => Properties.Resources.fromStageRightEnd,
                    _ => string.Empty
                };
        }
    }

    public class ObservableRoleDetailBasePointTrim : BindableBase {
        public BasePoint? Value { get; set; }

        public override string ToString() {
            // Only the two main-target labels differ from ObservableRoleDetailBasePoint; the
            // stage-end texts are the same.
            return ((this.Value == null) || (!Enum.IsDefined(this.Value!.Value)))
                ? string.Empty
                : this.Value switch {
                    BasePoint.StageLeftEnd => Properties.Resources.fromStageLeftEnd,
                    BasePoint.MainTargetLeft => Properties.Resources.mainTargetLeftTrim,
                    BasePoint.MainTargeRight => Properties.Resources.mainTargetRightTrim,
                    BasePoint.StageRightEnd => Properties.Resources.fromStageRightEnd,
                    _ => string.Empty
                };
        }
    }

    public class ObservableRoleDetailComposition : BindableBase {
        public FollowerComposition? Value { get; set; }

        public override string ToString() {
            // None is a defined member, so it passes the IsDefined check and is mapped to empty
            // explicitly.
            return ((this.Value == null) || (!Enum.IsDefined(this.Value!.Value)))
                ? string.Empty
                : this.Value switch {
                    FollowerComposition.Manual => Properties.Resources.manual,
                    FollowerComposition.FaceDirection => Properties.Resources.faceDirectionTrim,
                    FollowerComposition.None => string.Empty,
                    _ => string.Empty
                };
        }
    }

    public class ObservableRoleDetailFollowerComposition : BindableBase {
        public FollowerComposition? Value { get; set; }

        public override string ToString() {
            // None falls to the discard arm here and also shows empty.
            return ((this.Value == null) || (!Enum.IsDefined(this.Value!.Value)))
                ? string.Empty
                : this.Value switch {
                    FollowerComposition.Manual => Properties.Resources.manual,
                    FollowerComposition.FaceDirection => Properties.Resources.faceDirection,
                    _ => string.Empty
                };
        }
    }
}
