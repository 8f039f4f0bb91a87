namespace RoleSettingApp.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RoleSettingApp.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string adminName {
            get {
                return ResourceManager.GetString("adminName", resourceCulture);
            }
        }
        
        public static string allRightsReserved {
            get {
                return ResourceManager.GetString("allRightsReserved", resourceCulture);
            }
        }
        
        public static string analysisScreen {
            get {
                return ResourceManager.GetString("analysisScreen", resourceCulture);
            }
        }
        
        public static string applicationName {
            get {
                return ResourceManager.GetString("applicationName", resourceCulture);
            }
        }
        
        public static string apply {
            get {
                return ResourceManager.GetString("apply", resourceCulture);
            }
        }
        
        public static string area_n {
            get {
                return ResourceManager.GetString("area_n", resourceCulture);
            }
        }
        
        public static string autoControl {
            get {
                return ResourceManager.GetString("autoControl", resourceCulture);
            }
        }
        
        public static string browse {
            get {
                return ResourceManager.GetString("browse", resourceCulture);
            }
        }
        
        public static string camera {
            get {
                return ResourceManager.GetString("camera", resourceCulture);
            }
        }
        
        public static string cameraAdvancedSettings {
            get {
                return ResourceManager.GetString("cameraAdvancedSettings", resourceCulture);
            }
        }
        
        public static string cameraConnectionSetting {
            get {
                return ResourceManager.GetString("cameraConnectionSetting", resourceCulture);
            }
        }
        
        public static string cameraInformation {
            get {
                return ResourceManager.GetString("cameraInformation", resourceCulture);
            }
        }
        
        public static string cameraInstallationInformation {
            get {
                return ResourceManager.GetString("cameraInstallationInformation", resourceCulture);
            }
        }
        
        public static string cameraname {
            get {
                return ResourceManager.GetString("cameraname", resourceCulture);
            }
        }
        
        public static string cameraPosition {
            get {
                return ResourceManager.GetString("cameraPosition", resourceCulture);
            }
        }
        
        public static string cameraPositionMeasurement {
            get {
                return ResourceManager.GetString("cameraPositionMeasurement", resourceCulture);
            }
        }
        
        public static string cameraRoleAssignment {
            get {
                return ResourceManager.GetString("cameraRoleAssignment", resourceCulture);
            }
        }
        
        public static string cancel {
            get {
                return ResourceManager.GetString("cancel", resourceCulture);
            }
        }
        
        public static string ceos {
            get {
                return ResourceManager.GetString("ceos", resourceCulture);
            }
        }
        
        public static string checkConnection {
            get {
                return ResourceManager.GetString("checkConnection", resourceCulture);
            }
        }
        
        public static string clearRoles {
            get {
                return ResourceManager.GetString("clearRoles", resourceCulture);
            }
        }
        
        public static string closeUpFollowing {
            get {
                return ResourceManager.GetString("closeUpFollowing", resourceCulture);
            }
        }
        
        public static string closeUpFollowingTargetSizeHyphenRange {
            get {
                return ResourceManager.GetString("closeUpFollowingTargetSizeHyphenRange", resourceCulture);
            }
        }
        
        public static string colon {
            get {
                return ResourceManager.GetString("colon", resourceCulture);
            }
        }
        
        public static string compositionAdjustmentMethodHorizontal {
            get {
                return ResourceManager.GetString("compositionAdjustmentMethodHorizontal", resourceCulture);
            }
        }
        
        public static string compositionAdjustmentMethodHorizontalTrim {
            get {
                return ResourceManager.GetString("compositionAdjustmentMethodHorizontalTrim", resourceCulture);
            }
        }
        
        public static string compositionAdjustmentMethodSelectingObjectMove {
            get {
                return ResourceManager.GetString("compositionAdjustmentMethodSelectingObjectMove", resourceCulture);
            }
        }
        
        public static string confirm {
            get {
                return ResourceManager.GetString("confirm", resourceCulture);
            }
        }
        
        public static string connected {
            get {
                return ResourceManager.GetString("connected", resourceCulture);
            }
        }
        
        public static string connectGuestUser {
            get {
                return ResourceManager.GetString("connectGuestUser", resourceCulture);
            }
        }
        
        public static string connectionSettings {
            get {
                return ResourceManager.GetString("connectionSettings", resourceCulture);
            }
        }
        
        public static string connectionStatus {
            get {
                return ResourceManager.GetString("connectionStatus", resourceCulture);
            }
        }
        
        public static string coordinateRangeXY {
            get {
                return ResourceManager.GetString("coordinateRangeXY", resourceCulture);
            }
        }
        
        public static string coordinateRangeZ {
            get {
                return ResourceManager.GetString("coordinateRangeZ", resourceCulture);
            }
        }
        
        public static string copyright2026 {
            get {
                return ResourceManager.GetString("copyright2026", resourceCulture);
            }
        }
        
        public static string currentValue {
            get {
                return ResourceManager.GetString("currentValue", resourceCulture);
            }
        }
        
        public static string delete {
            get {
                return ResourceManager.GetString("delete", resourceCulture);
            }
        }
        
        public static string depth {
            get {
                return ResourceManager.GetString("depth", resourceCulture);
            }
        }
        
        public static string destinationAddress {
            get {
                return ResourceManager.GetString("destinationAddress", resourceCulture);
            }
        }
        
        public static string detectionVisualizationToggleLabel {
            get {
                return ResourceManager.GetString("detectionVisualizationToggleLabel", resourceCulture);
            }
        }
        
        public static string deviceCameraSettings {
            get {
                return ResourceManager.GetString("deviceCameraSettings", resourceCulture);
            }
        }
        
        public static string deviceType {
            get {
                return ResourceManager.GetString("deviceType", resourceCulture);
            }
        }
        
        public static string disconnect {
            get {
                return ResourceManager.GetString("disconnect", resourceCulture);
            }
        }
        
        public static string displayUnit {
            get {
                return ResourceManager.GetString("displayUnit", resourceCulture);
            }
        }
        
        public static string distanceBetweenAB {
            get {
                return ResourceManager.GetString("distanceBetweenAB", resourceCulture);
            }
        }
        
        public static string edit {
            get {
                return ResourceManager.GetString("edit", resourceCulture);
            }
        }
        
        public static string editRole {
            get {
                return ResourceManager.GetString("editRole", resourceCulture);
            }
        }
        
        public static string editRoleSet {
            get {
                return ResourceManager.GetString("editRoleSet", resourceCulture);
            }
        }
        
        public static string err_alertMessage {
            get {
                return ResourceManager.GetString("err_alertMessage", resourceCulture);
            }
        }
        
        public static string err_failedLoadFile {
            get {
                return ResourceManager.GetString("err_failedLoadFile", resourceCulture);
            }
        }
        
        public static string err_failedSaveFile {
            get {
                return ResourceManager.GetString("err_failedSaveFile", resourceCulture);
            }
        }
        
        public static string err_registeredDestinationAddress {
            get {
                return ResourceManager.GetString("err_registeredDestinationAddress", resourceCulture);
            }
        }
        
        public static string error {
            get {
                return ResourceManager.GetString("error", resourceCulture);
            }
        }
        
        public static string everyone {
            get {
                return ResourceManager.GetString("everyone", resourceCulture);
            }
        }
        
        public static string excludeMainTarget {
            get {
                return ResourceManager.GetString("excludeMainTarget", resourceCulture);
            }
        }
        
        public static string execute {
            get {
                return ResourceManager.GetString("execute", resourceCulture);
            }
        }
        
        public static string executeRoleSet {
            get {
                return ResourceManager.GetString("executeRoleSet", resourceCulture);
            }
        }
        
        public static string executing {
            get {
                return ResourceManager.GetString("executing", resourceCulture);
            }
        }
        
        public static string expiringSoon {
            get {
                return ResourceManager.GetString("expiringSoon", resourceCulture);
            }
        }
        
        public static string export {
            get {
                return ResourceManager.GetString("export", resourceCulture);
            }
        }
        
        public static string faceDirection {
            get {
                return ResourceManager.GetString("faceDirection", resourceCulture);
            }
        }
        
        public static string faceDirectionTrim {
            get {
                return ResourceManager.GetString("faceDirectionTrim", resourceCulture);
            }
        }
        
        public static string failed {
            get {
                return ResourceManager.GetString("failed", resourceCulture);
            }
        }
        
        public static string fieldRequired {
            get {
                return ResourceManager.GetString("fieldRequired", resourceCulture);
            }
        }
        
        public static string fileFilterJson {
            get {
                return ResourceManager.GetString("fileFilterJson", resourceCulture);
            }
        }
        
        public static string fileImportExport {
            get {
                return ResourceManager.GetString("fileImportExport", resourceCulture);
            }
        }
        
        public static string fixedFov {
            get {
                return ResourceManager.GetString("fixedFov", resourceCulture);
            }
        }
        
        public static string floorMarker {
            get {
                return ResourceManager.GetString("floorMarker", resourceCulture);
            }
        }
        
        public static string forwardLink {
            get {
                return ResourceManager.GetString("forwardLink", resourceCulture);
            }
        }
        
        public static string fromStageLeftEnd {
            get {
                return ResourceManager.GetString("fromStageLeftEnd", resourceCulture);
            }
        }
        
        public static string fromStageRightEnd {
            get {
                return ResourceManager.GetString("fromStageRightEnd", resourceCulture);
            }
        }
        
        public static string frontComposition {
            get {
                return ResourceManager.GetString("frontComposition", resourceCulture);
            }
        }
        
        public static string full {
            get {
                return ResourceManager.GetString("full", resourceCulture);
            }
        }
        
        public static string get {
            get {
                return ResourceManager.GetString("get", resourceCulture);
            }
        }
        
        public static string getLatestSettings {
            get {
                return ResourceManager.GetString("getLatestSettings", resourceCulture);
            }
        }
        
        public static string group {
            get {
                return ResourceManager.GetString("group", resourceCulture);
            }
        }
        
        public static string groupBaseAndIndex {
            get {
                return ResourceManager.GetString("groupBaseAndIndex", resourceCulture);
            }
        }
        
        public static string groupBaseAndIndexTrim {
            get {
                return ResourceManager.GetString("groupBaseAndIndexTrim", resourceCulture);
            }
        }
        
        public static string groupIndexRange {
            get {
                return ResourceManager.GetString("groupIndexRange", resourceCulture);
            }
        }
        
        public static string groupSpecificationMethod {
            get {
                return ResourceManager.GetString("groupSpecificationMethod", resourceCulture);
            }
        }
        
        public static string groupSpecifyFromStageEnd {
            get {
                return ResourceManager.GetString("groupSpecifyFromStageEnd", resourceCulture);
            }
        }
        
        public static string groupStageLeftEnd {
            get {
                return ResourceManager.GetString("groupStageLeftEnd", resourceCulture);
            }
        }
        
        public static string groupStageRightEnd {
            get {
                return ResourceManager.GetString("groupStageRightEnd", resourceCulture);
            }
        }
        
        public static string headroom {
            get {
                return ResourceManager.GetString("headroom", resourceCulture);
            }
        }
        
        public static string headroomHyphenRange {
            get {
                return ResourceManager.GetString("headroomHyphenRange", resourceCulture);
            }
        }
        
        public static string headroomRange {
            get {
                return ResourceManager.GetString("headroomRange", resourceCulture);
            }
        }
        
        public static string horizontalMargin {
            get {
                return ResourceManager.GetString("horizontalMargin", resourceCulture);
            }
        }
        
        public static string horizontalMarginHyphenRange {
            get {
                return ResourceManager.GetString("horizontalMarginHyphenRange", resourceCulture);
            }
        }
        
        public static string horizontalMarginRange {
            get {
                return ResourceManager.GetString("horizontalMarginRange", resourceCulture);
            }
        }
        
        public static string horizontalOffsetFromA {
            get {
                return ResourceManager.GetString("horizontalOffsetFromA", resourceCulture);
            }
        }
        
        public static string import {
            get {
                return ResourceManager.GetString("import", resourceCulture);
            }
        }
        
        public static string inch {
            get {
                return ResourceManager.GetString("inch", resourceCulture);
            }
        }
        
        public static string individualTallyLockModeSetting {
            get {
                return ResourceManager.GetString("individualTallyLockModeSetting", resourceCulture);
            }
        }
        
        public static string individualTallyLockModeSettingTrim {
            get {
                return ResourceManager.GetString("individualTallyLockModeSettingTrim", resourceCulture);
            }
        }
        
        public static string installationConditions {
            get {
                return ResourceManager.GetString("installationConditions", resourceCulture);
            }
        }
        
        public static string invalid {
            get {
                return ResourceManager.GetString("invalid", resourceCulture);
            }
        }
        
        public static string invertInstruction {
            get {
                return ResourceManager.GetString("invertInstruction", resourceCulture);
            }
        }
        
        public static string invertVertical {
            get {
                return ResourceManager.GetString("invertVertical", resourceCulture);
            }
        }
        
        public static string keep {
            get {
                return ResourceManager.GetString("keep", resourceCulture);
            }
        }
        
        public static string leadRoom {
            get {
                return ResourceManager.GetString("leadRoom", resourceCulture);
            }
        }
        
        public static string license {
            get {
                return ResourceManager.GetString("license", resourceCulture);
            }
        }
        
        public static string linkedCamera {
            get {
                return ResourceManager.GetString("linkedCamera", resourceCulture);
            }
        }
        
        public static string linkedSizeRange {
            get {
                return ResourceManager.GetString("linkedSizeRange", resourceCulture);
            }
        }
        
        public static string linkedSizeRangeMax {
            get {
                return ResourceManager.GetString("linkedSizeRangeMax", resourceCulture);
            }
        }
        
        public static string linkedSizeRangeMin {
            get {
                return ResourceManager.GetString("linkedSizeRangeMin", resourceCulture);
            }
        }
        
        public static string lite {
            get {
                return ResourceManager.GetString("lite", resourceCulture);
            }
        }
        
        public static string macAddress {
            get {
                return ResourceManager.GetString("macAddress", resourceCulture);
            }
        }
        
        public static string mainTargetLeft {
            get {
                return ResourceManager.GetString("mainTargetLeft", resourceCulture);
            }
        }
        
        public static string mainTargetLeftTrim {
            get {
                return ResourceManager.GetString("mainTargetLeftTrim", resourceCulture);
            }
        }
        
        public static string mainTargetRight {
            get {
                return ResourceManager.GetString("mainTargetRight", resourceCulture);
            }
        }
        
        public static string mainTargetRightTrim {
            get {
                return ResourceManager.GetString("mainTargetRightTrim", resourceCulture);
            }
        }
        
        public static string maintenance {
            get {
                return ResourceManager.GetString("maintenance", resourceCulture);
            }
        }
        
        public static string manual {
            get {
                return ResourceManager.GetString("manual", resourceCulture);
            }
        }
        
        public static string manualControl {
            get {
                return ResourceManager.GetString("manualControl", resourceCulture);
            }
        }
        
        public static string markerSettings {
            get {
                return ResourceManager.GetString("markerSettings", resourceCulture);
            }
        }
        
        public static string measurement {
            get {
                return ResourceManager.GetString("measurement", resourceCulture);
            }
        }
        
        public static string metric {
            get {
                return ResourceManager.GetString("metric", resourceCulture);
            }
        }
        
        public static string modelname {
            get {
                return ResourceManager.GetString("modelname", resourceCulture);
            }
        }
        
        public static string monitoring {
            get {
                return ResourceManager.GetString("monitoring", resourceCulture);
            }
        }
        
        public static string moveFrame {
            get {
                return ResourceManager.GetString("moveFrame", resourceCulture);
            }
        }
        
        public static string moveSubject {
            get {
                return ResourceManager.GetString("moveSubject", resourceCulture);
            }
        }
        
        public static string msg_applyOrCancel {
            get {
                return ResourceManager.GetString("msg_applyOrCancel", resourceCulture);
            }
        }
        
        public static string msg_applyOrRetrieveSettings {
            get {
                return ResourceManager.GetString("msg_applyOrRetrieveSettings", resourceCulture);
            }
        }
        
        public static string msg_autoFilledCameraPosition {
            get {
                return ResourceManager.GetString("msg_autoFilledCameraPosition", resourceCulture);
            }
        }
        
        public static string msg_calibrationFailure {
            get {
                return ResourceManager.GetString("msg_calibrationFailure", resourceCulture);
            }
        }
        
        public static string msg_calibrationInvalidParam {
            get {
                return ResourceManager.GetString("msg_calibrationInvalidParam", resourceCulture);
            }
        }
        
        public static string msg_calibrationNotOptimized {
            get {
                return ResourceManager.GetString("msg_calibrationNotOptimized", resourceCulture);
            }
        }
        
        public static string msg_calibrationSuccess {
            get {
                return ResourceManager.GetString("msg_calibrationSuccess", resourceCulture);
            }
        }
        
        public static string msg_cameraPositionManagement {
            get {
                return ResourceManager.GetString("msg_cameraPositionManagement", resourceCulture);
            }
        }
        
        public static string msg_cameraPositionManagementInch {
            get {
                return ResourceManager.GetString("msg_cameraPositionManagementInch", resourceCulture);
            }
        }
        
        public static string msg_checkAfterRegistration {
            get {
                return ResourceManager.GetString("msg_checkAfterRegistration", resourceCulture);
            }
        }
        
        public static string msg_closeUpFollowing {
            get {
                return ResourceManager.GetString("msg_closeUpFollowing", resourceCulture);
            }
        }
        
        public static string msg_confirmChangeSettings {
            get {
                return ResourceManager.GetString("msg_confirmChangeSettings", resourceCulture);
            }
        }
        
        public static string msg_confirmClear {
            get {
                return ResourceManager.GetString("msg_confirmClear", resourceCulture);
            }
        }
        
        public static string msg_confirmSave {
            get {
                return ResourceManager.GetString("msg_confirmSave", resourceCulture);
            }
        }
        
        public static string msg_connectionLost {
            get {
                return ResourceManager.GetString("msg_connectionLost", resourceCulture);
            }
        }
        
        public static string msg_convergenceAngleWarn {
            get {
                return ResourceManager.GetString("msg_convergenceAngleWarn", resourceCulture);
            }
        }
        
        public static string msg_distanceWarn {
            get {
                return ResourceManager.GetString("msg_distanceWarn", resourceCulture);
            }
        }
        
        public static string msg_licenseExpiringSoon {
            get {
                return ResourceManager.GetString("msg_licenseExpiringSoon", resourceCulture);
            }
        }
        
        public static string msg_licenseInvalid {
            get {
                return ResourceManager.GetString("msg_licenseInvalid", resourceCulture);
            }
        }
        
        public static string msg_linkingRoleFixedNotApplied {
            get {
                return ResourceManager.GetString("msg_linkingRoleFixedNotApplied", resourceCulture);
            }
        }
        
        public static string msg_PerformanceStabilityCriteria {
            get {
                return ResourceManager.GetString("msg_PerformanceStabilityCriteria", resourceCulture);
            }
        }
        
        public static string msg_RolesetRunningDisabled {
            get {
                return ResourceManager.GetString("msg_RolesetRunningDisabled", resourceCulture);
            }
        }
        
        public static string msg_selectLinkRole {
            get {
                return ResourceManager.GetString("msg_selectLinkRole", resourceCulture);
            }
        }
        
        public static string msg_stopRoleSetCameraMeasure {
            get {
                return ResourceManager.GetString("msg_stopRoleSetCameraMeasure", resourceCulture);
            }
        }
        
        public static string msg_UserManualDetails {
            get {
                return ResourceManager.GetString("msg_UserManualDetails", resourceCulture);
            }
        }
        
        public static string msg_verifyPrerequisitesFailed {
            get {
                return ResourceManager.GetString("msg_verifyPrerequisitesFailed", resourceCulture);
            }
        }
        
        public static string msg_versionMismatchReconnect {
            get {
                return ResourceManager.GetString("msg_versionMismatchReconnect", resourceCulture);
            }
        }
        
        public static string noExpiry {
            get {
                return ResourceManager.GetString("noExpiry", resourceCulture);
            }
        }
        
        public static string normalTargetSizeHyphenRange {
            get {
                return ResourceManager.GetString("normalTargetSizeHyphenRange", resourceCulture);
            }
        }
        
        public static string notAccepted {
            get {
                return ResourceManager.GetString("notAccepted", resourceCulture);
            }
        }
        
        public static string notConnectedSystem {
            get {
                return ResourceManager.GetString("notConnectedSystem", resourceCulture);
            }
        }
        
        public static string noTrackArea {
            get {
                return ResourceManager.GetString("noTrackArea", resourceCulture);
            }
        }
        
        public static string notRegistered {
            get {
                return ResourceManager.GetString("notRegistered", resourceCulture);
            }
        }
        
        public static string notSet {
            get {
                return ResourceManager.GetString("notSet", resourceCulture);
            }
        }
        
        public static string number_s {
            get {
                return ResourceManager.GetString("number_s", resourceCulture);
            }
        }
        
        public static string ok {
            get {
                return ResourceManager.GetString("ok", resourceCulture);
            }
        }
        
        public static string order {
            get {
                return ResourceManager.GetString("order", resourceCulture);
            }
        }
        
        public static string overheadCamera {
            get {
                return ResourceManager.GetString("overheadCamera", resourceCulture);
            }
        }
        
        public static string overheadCameraConvergenceAngle {
            get {
                return ResourceManager.GetString("overheadCameraConvergenceAngle", resourceCulture);
            }
        }
        
        public static string overheadCameraDistance {
            get {
                return ResourceManager.GetString("overheadCameraDistance", resourceCulture);
            }
        }
        
        public static string overheadCameraList {
            get {
                return ResourceManager.GetString("overheadCameraList", resourceCulture);
            }
        }
        
        public static string overheadCameraSettings {
            get {
                return ResourceManager.GetString("overheadCameraSettings", resourceCulture);
            }
        }
        
        public static string panPosition {
            get {
                return ResourceManager.GetString("panPosition", resourceCulture);
            }
        }
        
        public static string password {
            get {
                return ResourceManager.GetString("password", resourceCulture);
            }
        }
        
        public static string performance {
            get {
                return ResourceManager.GetString("performance", resourceCulture);
            }
        }
        
        public static string portNo {
            get {
                return ResourceManager.GetString("portNo", resourceCulture);
            }
        }
        
        public static string portNoRangeHttp {
            get {
                return ResourceManager.GetString("portNoRangeHttp", resourceCulture);
            }
        }
        
        public static string poseDevice {
            get {
                return ResourceManager.GetString("poseDevice", resourceCulture);
            }
        }
        
        public static string poseDeviceConnectionInfo {
            get {
                return ResourceManager.GetString("poseDeviceConnectionInfo", resourceCulture);
            }
        }
        
        public static string positionInformation {
            get {
                return ResourceManager.GetString("positionInformation", resourceCulture);
            }
        }
        
        public static string ptz {
            get {
                return ResourceManager.GetString("ptz", resourceCulture);
            }
        }
        
        public static string ptzSettings {
            get {
                return ResourceManager.GetString("ptzSettings", resourceCulture);
            }
        }
        
        public static string recommendedValue {
            get {
                return ResourceManager.GetString("recommendedValue", resourceCulture);
            }
        }
        
        public static string referenceMarkerPositionA {
            get {
                return ResourceManager.GetString("referenceMarkerPositionA", resourceCulture);
            }
        }
        
        public static string referencePositionOrientation {
            get {
                return ResourceManager.GetString("referencePositionOrientation", resourceCulture);
            }
        }
        
        public static string referencePositionOrientationTrim {
            get {
                return ResourceManager.GetString("referencePositionOrientationTrim", resourceCulture);
            }
        }
        
        public static string register {
            get {
                return ResourceManager.GetString("register", resourceCulture);
            }
        }
        
        public static string registerMarkerPositions {
            get {
                return ResourceManager.GetString("registerMarkerPositions", resourceCulture);
            }
        }
        
        public static string registerStageSettings {
            get {
                return ResourceManager.GetString("registerStageSettings", resourceCulture);
            }
        }
        
        public static string registerSystem {
            get {
                return ResourceManager.GetString("registerSystem", resourceCulture);
            }
        }
        
        public static string relativeOrder {
            get {
                return ResourceManager.GetString("relativeOrder", resourceCulture);
            }
        }
        
        public static string relativeOrderRange {
            get {
                return ResourceManager.GetString("relativeOrderRange", resourceCulture);
            }
        }
        
        public static string relativePositionReferenceMarker {
            get {
                return ResourceManager.GetString("relativePositionReferenceMarker", resourceCulture);
            }
        }
        
        public static string remoteCamera {
            get {
                return ResourceManager.GetString("remoteCamera", resourceCulture);
            }
        }
        
        public static string requiredAuthentication {
            get {
                return ResourceManager.GetString("requiredAuthentication", resourceCulture);
            }
        }
        
        public static string resetToCenter {
            get {
                return ResourceManager.GetString("resetToCenter", resourceCulture);
            }
        }
        
        public static string result {
            get {
                return ResourceManager.GetString("result", resourceCulture);
            }
        }
        
        public static string retargetMethod {
            get {
                return ResourceManager.GetString("retargetMethod", resourceCulture);
            }
        }
        
        public static string reverseLink {
            get {
                return ResourceManager.GetString("reverseLink", resourceCulture);
            }
        }
        
        public static string revertPreviousState {
            get {
                return ResourceManager.GetString("revertPreviousState", resourceCulture);
            }
        }
        
        public static string roleCameraSettings {
            get {
                return ResourceManager.GetString("roleCameraSettings", resourceCulture);
            }
        }
        
        public static string roleControl {
            get {
                return ResourceManager.GetString("roleControl", resourceCulture);
            }
        }
        
        public static string roleDetail {
            get {
                return ResourceManager.GetString("roleDetail", resourceCulture);
            }
        }
        
        public static string roleInformation {
            get {
                return ResourceManager.GetString("roleInformation", resourceCulture);
            }
        }
        
        public static string roleList {
            get {
                return ResourceManager.GetString("roleList", resourceCulture);
            }
        }
        
        public static string rolename {
            get {
                return ResourceManager.GetString("rolename", resourceCulture);
            }
        }
        
        public static string roleNumberMark {
            get {
                return ResourceManager.GetString("roleNumberMark", resourceCulture);
            }
        }
        
        public static string roleSet {
            get {
                return ResourceManager.GetString("roleSet", resourceCulture);
            }
        }
        
        public static string roleSetCameraId {
            get {
                return ResourceManager.GetString("roleSetCameraId", resourceCulture);
            }
        }
        
        public static string roleSetName {
            get {
                return ResourceManager.GetString("roleSetName", resourceCulture);
            }
        }
        
        public static string rolesToSync {
            get {
                return ResourceManager.GetString("rolesToSync", resourceCulture);
            }
        }
        
        public static string roleType {
            get {
                return ResourceManager.GetString("roleType", resourceCulture);
            }
        }
        
        public static string sameTarget {
            get {
                return ResourceManager.GetString("sameTarget", resourceCulture);
            }
        }
        
        public static string save {
            get {
                return ResourceManager.GetString("save", resourceCulture);
            }
        }
        
        public static string selectControlCamera {
            get {
                return ResourceManager.GetString("selectControlCamera", resourceCulture);
            }
        }
        
        public static string selectExportConfigurationFile {
            get {
                return ResourceManager.GetString("selectExportConfigurationFile", resourceCulture);
            }
        }
        
        public static string selectImportConfigurationFile {
            get {
                return ResourceManager.GetString("selectImportConfigurationFile", resourceCulture);
            }
        }
        
        public static string sensitivityAdjustment {
            get {
                return ResourceManager.GetString("sensitivityAdjustment", resourceCulture);
            }
        }
        
        public static string set {
            get {
                return ResourceManager.GetString("set", resourceCulture);
            }
        }
        
        public static string setViaFeed {
            get {
                return ResourceManager.GetString("setViaFeed", resourceCulture);
            }
        }
        
        public static string shootingTarget {
            get {
                return ResourceManager.GetString("shootingTarget", resourceCulture);
            }
        }
        
        public static string sizeLink {
            get {
                return ResourceManager.GetString("sizeLink", resourceCulture);
            }
        }
        
        public static string sourceAddress {
            get {
                return ResourceManager.GetString("sourceAddress", resourceCulture);
            }
        }
        
        public static string specifyFromReferencePosition {
            get {
                return ResourceManager.GetString("specifyFromReferencePosition", resourceCulture);
            }
        }
        
        public static string specifyFromReferencePositionTrim {
            get {
                return ResourceManager.GetString("specifyFromReferencePositionTrim", resourceCulture);
            }
        }
        
        public static string stageArea {
            get {
                return ResourceManager.GetString("stageArea", resourceCulture);
            }
        }
        
        public static string stageLeft {
            get {
                return ResourceManager.GetString("stageLeft", resourceCulture);
            }
        }
        
        public static string stageLeftEnd {
            get {
                return ResourceManager.GetString("stageLeftEnd", resourceCulture);
            }
        }
        
        public static string stageLeftEndTrim {
            get {
                return ResourceManager.GetString("stageLeftEndTrim", resourceCulture);
            }
        }
        
        public static string stageNoTrackAreaInformation {
            get {
                return ResourceManager.GetString("stageNoTrackAreaInformation", resourceCulture);
            }
        }
        
        public static string stageRight {
            get {
                return ResourceManager.GetString("stageRight", resourceCulture);
            }
        }
        
        public static string stageRightEnd {
            get {
                return ResourceManager.GetString("stageRightEnd", resourceCulture);
            }
        }
        
        public static string stageRightEndTrim {
            get {
                return ResourceManager.GetString("stageRightEndTrim", resourceCulture);
            }
        }
        
        public static string stageSettings {
            get {
                return ResourceManager.GetString("stageSettings", resourceCulture);
            }
        }
        
        public static string stageTraffic {
            get {
                return ResourceManager.GetString("stageTraffic", resourceCulture);
            }
        }
        
        public static string standby {
            get {
                return ResourceManager.GetString("standby", resourceCulture);
            }
        }
        
        public static string startingUp {
            get {
                return ResourceManager.GetString("startingUp", resourceCulture);
            }
        }
        
        public static string status {
            get {
                return ResourceManager.GetString("status", resourceCulture);
            }
        }
        
        public static string stop {
            get {
                return ResourceManager.GetString("stop", resourceCulture);
            }
        }
        
        public static string stopOperation {
            get {
                return ResourceManager.GetString("stopOperation", resourceCulture);
            }
        }
        
        public static string subjectOrderChange {
            get {
                return ResourceManager.GetString("subjectOrderChange", resourceCulture);
            }
        }
        
        public static string subjectSwitchSensitivity {
            get {
                return ResourceManager.GetString("subjectSwitchSensitivity", resourceCulture);
            }
        }
        
        public static string syncLinkedCamera {
            get {
                return ResourceManager.GetString("syncLinkedCamera", resourceCulture);
            }
        }
        
        public static string systemCamera {
            get {
                return ResourceManager.GetString("systemCamera", resourceCulture);
            }
        }
        
        public static string systemConnectionSetting {
            get {
                return ResourceManager.GetString("systemConnectionSetting", resourceCulture);
            }
        }
        
        public static string systemInformation {
            get {
                return ResourceManager.GetString("systemInformation", resourceCulture);
            }
        }
        
        public static string tallyHoldRoleSetting {
            get {
                return ResourceManager.GetString("tallyHoldRoleSetting", resourceCulture);
            }
        }
        
        public static string tallyLock {
            get {
                return ResourceManager.GetString("tallyLock", resourceCulture);
            }
        }
        
        public static string tallyLockModeDefault {
            get {
                return ResourceManager.GetString("tallyLockModeDefault", resourceCulture);
            }
        }
        
        public static string tallyLockModeDefaultPtz {
            get {
                return ResourceManager.GetString("tallyLockModeDefaultPtz", resourceCulture);
            }
        }
        
        public static string tallyLockModeDefaultSize {
            get {
                return ResourceManager.GetString("tallyLockModeDefaultSize", resourceCulture);
            }
        }
        
        public static string tallyLockModeDefaultZoom {
            get {
                return ResourceManager.GetString("tallyLockModeDefaultZoom", resourceCulture);
            }
        }
        
        public static string tallyLockModePtz {
            get {
                return ResourceManager.GetString("tallyLockModePtz", resourceCulture);
            }
        }
        
        public static string tallyLockModeSize {
            get {
                return ResourceManager.GetString("tallyLockModeSize", resourceCulture);
            }
        }
        
        public static string tallyLockModeSizeTrim {
            get {
                return ResourceManager.GetString("tallyLockModeSizeTrim", resourceCulture);
            }
        }
        
        public static string tallyLockModeZoom {
            get {
                return ResourceManager.GetString("tallyLockModeZoom", resourceCulture);
            }
        }
        
        public static string targetSize {
            get {
                return ResourceManager.GetString("targetSize", resourceCulture);
            }
        }
        
        public static string tiltPosition {
            get {
                return ResourceManager.GetString("tiltPosition", resourceCulture);
            }
        }
        
        public static string totalRegistrations {
            get {
                return ResourceManager.GetString("totalRegistrations", resourceCulture);
            }
        }
        
        public static string trackingSensitivity {
            get {
                return ResourceManager.GetString("trackingSensitivity", resourceCulture);
            }
        }
        
        public static string trial {
            get {
                return ResourceManager.GetString("trial", resourceCulture);
            }
        }
        
        public static string trialParentheses {
            get {
                return ResourceManager.GetString("trialParentheses", resourceCulture);
            }
        }
        
        public static string unconnectable {
            get {
                return ResourceManager.GetString("unconnectable", resourceCulture);
            }
        }
        
        public static string unit {
            get {
                return ResourceManager.GetString("unit", resourceCulture);
            }
        }
        
        public static string unit_centimeters {
            get {
                return ResourceManager.GetString("unit_centimeters", resourceCulture);
            }
        }
        
        public static string unit_degrees {
            get {
                return ResourceManager.GetString("unit_degrees", resourceCulture);
            }
        }
        
        public static string unit_inch {
            get {
                return ResourceManager.GetString("unit_inch", resourceCulture);
            }
        }
        
        public static string unit_meters {
            get {
                return ResourceManager.GetString("unit_meters", resourceCulture);
            }
        }
        
        public static string unregistered {
            get {
                return ResourceManager.GetString("unregistered", resourceCulture);
            }
        }
        
        public static string use {
            get {
                return ResourceManager.GetString("use", resourceCulture);
            }
        }
        
        public static string userName {
            get {
                return ResourceManager.GetString("userName", resourceCulture);
            }
        }
        
        public static string valid {
            get {
                return ResourceManager.GetString("valid", resourceCulture);
            }
        }
        
        public static string verifyPrerequisites {
            get {
                return ResourceManager.GetString("verifyPrerequisites", resourceCulture);
            }
        }
        
        public static string version {
            get {
                return ResourceManager.GetString("version", resourceCulture);
            }
        }
        
        public static string verticalOffsetFromA {
            get {
                return ResourceManager.GetString("verticalOffsetFromA", resourceCulture);
            }
        }
        
        public static string videoCamera {
            get {
                return ResourceManager.GetString("videoCamera", resourceCulture);
            }
        }
        
        public static string warn {
            get {
                return ResourceManager.GetString("warn", resourceCulture);
            }
        }
        
        public static string warning {
            get {
                return ResourceManager.GetString("warning", resourceCulture);
            }
        }
        
        public static string width {
            get {
                return ResourceManager.GetString("width", resourceCulture);
            }
        }
        
        public static string xCoordinate {
            get {
                return ResourceManager.GetString("xCoordinate", resourceCulture);
            }
        }
        
        public static string yCoordinate {
            get {
                return ResourceManager.GetString("yCoordinate", resourceCulture);
            }
        }
        
        public static string zCoordinate {
            get {
                return ResourceManager.GetString("zCoordinate", resourceCulture);
            }
        }
        
        public static string zoom {
            get {
                return ResourceManager.GetString("zoom", resourceCulture);
            }
        }
        
        public static string zoomPosition {
            get {
                return ResourceManager.GetString("zoomPosition", resourceCulture);
            }
        }
    }
}
