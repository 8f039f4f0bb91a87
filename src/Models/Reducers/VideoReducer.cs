/*
 * Maintains a per-camera list of Video entries, looked up by MAC address, together with a
 * ChangeType tag for the last change. ReduceVideoState reduces both from the same action. The list
 * reducer picks an update by action type while holding a shared static lock, and the tag reducer
 * picks a tag by action type. Entries are replaced by freshly built Video objects with a new
 * FetchState rather than edited. Replacing paths return a rebuilt list, while appending and
 * removing modify the passed-in list and return that same instance.
 */
namespace RoleSettingApp.Models.Reducers
{
    using System.Collections.Generic;
    using System.Linq;
    using Redux;
    using RoleSettingApp.Actions;
    using RoleSettingApp.Models.States;
    using static RoleSettingApp.Models.States.Standby;

    /// <summary>
    /// リデューサのクラス
    /// </summary>
    public class VideoReducer
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        private VideoReducer()
        {
        }

        /// <summary>
        /// プロパティのインスタンス
        /// </summary>
        public static VideoReducer Instance { get; } = new VideoReducer();

        /// <summary>
        /// Lockオブジェクト
        /// </summary>
        public static object ImageListLockObject { get; } = new object();

        /// <summary>
        /// アクションの状態を削減
        /// </summary>
        /// <param name="current">現在の状態</param>
        /// <param name="action">行動</param>
        /// <returns>新規作成されるビデオステート</returns>
        public VideoState ReduceVideoState(VideoState current, IAction action)
        {
            // Both fields start from the incoming state's values. ReduceImageList can modify
            // current.ImageList in place, so the old and new VideoState may share one list object.
            return new VideoState
            {
                ImageList = ReduceImageList(current.ImageList, action),
                ChangeType = ReduceChangeType(current.ChangeType, action),
            };
        }

        /// <summary>
        /// イメージリストを削減
        /// </summary>
        /// <param name="current">現在の状態</param>
        /// <param name="action">行動</param>
        /// <returns>ビデオリスト</returns>
        internal static List<Video> ReduceImageList(List<Video> current, IAction action)
        {
            // The lock object is public and static, so code outside this reducer can take the same
            // lock while reading the list. This matters because appending and shrinking change the
            // current list itself, not a copy.
            lock (ImageListLockObject)
            {
                // Actions with no case here return current as it is. MainWindowClosingAction and
                // ImportButtonClickedAction both replace the list with an empty one.
                return action switch
                {
                    CameraConnectionCompletedAction act => AppendNewVideo(current, act.MacAddress),
                    CameraListRestoredAction act => RestoreImageList(act),
                    ImageFetchedAction act => UpdateVideo(current, act),
                    ImageFetchingAction act => UpdateToFetchingVideo(current, act),
                    IPollingFailedAction act => UpdateToUnconnected(current, act.MacAddress),
                    StandbyUpdatedAction act => UpdateToStandby(current, act),
                    MainWindowClosingAction => new List<Video>(),
                    ImportButtonClickedAction => new List<Video>(),
                    ConnectedCameraRemovedAction act => ShrinkImageList(current, act.MacAddressList),
                    CameraConnectFailedAction act => UpdateToUnconnected(current, act.MacAddress),
                    StateBecameIndefiniteAction act => UpdateToUnconnectedDevices(current, act.MacAddressList),
                    _ => current,
                };
            }
        }

        /// <summary>
        /// 新しいビデオを作成
        /// 重複していない場合のみ追加
        /// </summary>
        /// <param name="current">現在の状態</param>
        /// <param name="macAddress">MacAddress</param>
        /// <returns>要素を新規に作成したImageList</returns>
        private static List<Video> AppendNewVideo(List<Video> current, string macAddress)
        {
            // MAC addresses are compared with string ==, which is case-sensitive, so the same
            // address in another letter case counts as a new camera.
            var existingVideo = current.FirstOrDefault(c => c.MacAddress == macAddress);

            if (existingVideo == null)
            {
                // The entry is added to the existing list object, so the previous state's list
                // gains it too. Its State is not set here.
                current.Add(new Video
                {
                    MacAddress = macAddress,
                    Image = null,
                });
            }

            return current;
        }

        /// <summary>
        /// イメージリストの復元
        /// </summary>
        /// <param name="action">アクション</param>
        /// <returns>リストの新規作成</returns>
        private static List<Video> RestoreImageList(CameraListRestoredAction action)
        {
            // The current list is not used. The result has one entry per address in the action, in
            // the action's order, each with no image and state Restored, so a repeated address
            // gives repeated entries.
            return action.MacAddresses.Select(macAddress => new Video
            {
                MacAddress = macAddress,
                Image = null,
                State = FetchState.Restored,
            }).ToList();
        }

        /// <summary>
        /// ビデオを置き換える
        /// </summary>
        /// <param name="current">現在の状態</param>
        /// <param name="mac">物理アドレス</param>
        /// <param name="target">ターゲット</param>
        /// <returns>置き換えたリスト</returns>
        private static List<Video> ReplaceVideo(List<Video> current, string mac, Video target)
        {
            // Builds a new list of the same length. Every entry with a matching MAC is replaced by
            // target, and the rest are kept as the same objects. A MAC that is not in the list is
            // not added: given [A, B] and a target for C, the result is a copy of [A, B].
            return current.Select(v => v.MacAddress == mac ? target : v).ToList();
        }

        /// <summary>
        /// 動画送信の開始に合わせて、フェッチステートをフェッチ中にして更新する
        /// </summary>
        /// <param name="current">現在の状態</param>
        /// <param name="action">アクション</param>
        /// <returns>フェッチ中状態のビデオリスト</returns>
        private static List<Video> UpdateToFetchingVideo(List<Video> current, ImageFetchingAction action)
        {
            // The previous image is carried into the Fetching entry, so the camera keeps its last
            // frame while the next one is fetched. If the MAC is absent the image is null, but
            // ReplaceVideo then adds nothing anyway.
            var image = current.Find(c => c.MacAddress == action.MacAddress)?.Image;

            var video = new Video
            {
                MacAddress = action.MacAddress,
                Image = image,
                State = FetchState.Fetching,
            };

            return ReplaceVideo(current, action.MacAddress, video);
        }

        /// <summary>
        /// ビデオを更新
        /// </summary>
        /// <param name="current">現在の状態</param>
        /// <param name="action">行動</param>
        /// <returns>上書きされたリスト</returns>
        private static List<Video> UpdateVideo(List<Video> current, ImageFetchedAction action)
        {
            // The new image replaces the old one with state Fetched. A frame for a camera that is
            // not in the list is dropped by ReplaceVideo.
            var video = new Video
            {
                MacAddress = action.MacAddress,
                Image = action.Image,
                State = FetchState.Fetched,
            };
            
            return ReplaceVideo(current, action.MacAddress, video);
        }

        /// <summary>
        /// 未接続に更新
        /// </summary>
        /// <param name="current">現在の状態</param>
        /// <param name="macAddress">MACアドレス</param>
        /// <returns>要素を新規に作成したImageList</returns>
        private static List<Video> UpdateToUnconnected(List<Video> current, string macAddress)
        {
            // The image is cleared as well as the state set to Unconnected, so no last frame is
            // kept. Both polling failures and connection failures use this path.
            var video = new Video
            {
                MacAddress = macAddress,
                Image = null,
                State = FetchState.Unconnected,
            };

            return ReplaceVideo(current, macAddress, video);
        }

        /// <summary>
        /// スタンバイ状態の変化に合わせて、フェッチステートを変更して更新する
        /// </summary>
        /// <param name="current">現在の状態</param>
        /// <param name="action">アクション</param>
        /// <returns>スタンバイ状態に応じたビデオリスト</returns>
        private static List<Video> UpdateToStandby(List<Video> current, StandbyUpdatedAction action)
        {
            // Idle maps to Connecting rather than to an idle state. Any status not named here maps
            // to Unconnected, which serves only as the marker tested below. For example,
            // Status.SwitchStandby gives FetchState.SwitchStandby, and the entry is replaced with
            // one that has no image.
            var fetchState = action.StandbyStatus switch
            {
                Status.Standby => FetchState.Standby,
                Status.SwitchStandby => FetchState.SwitchStandby,
                Status.SwitchIdle => FetchState.SwitchIdle,
                Status.Idle => FetchState.Connecting,
                _ => FetchState.Unconnected,
            };

            // An unrecognised status leaves the list as it was, rather than marking the camera
            // Unconnected.
            if (fetchState != FetchState.Unconnected)
            {
                var video = new Video
                {
                    MacAddress = action.MacAddress,
                    Image = null,
                    State = fetchState,
                };

                return ReplaceVideo(current, action.MacAddress, video);
            }

            return current;
        }

        /// <summary>
        /// 画像リストの縮小
        /// </summary>
        /// <param name="current">現在のステート</param>
        /// <param name="addresses">アドレス</param>
        /// <returns>縮小された画像リスト</returns>
        private static List<Video> ShrinkImageList(List<Video> current, List<string> addresses)
        {
            // Each address removes at most its first matching entry. For an absent address
            // FirstOrDefault gives null, and removing null leaves the list unchanged. The list is
            // changed in place.
            foreach (var address in addresses)
            {
                current.Remove(current.Where(c => c.MacAddress == address).FirstOrDefault());
            }

            return current;
        }

        /// <summary>
        /// 未接続状態の更新
        /// </summary>
        /// <param name="current">現在の状態</param>
        /// <param name="macAddresses">MACアドレスのリスト</param>
        /// <returns>更新後のビデオData</returns>
        private static List<Video> UpdateToUnconnectedDevices(List<Video> current, List<string> macAddresses)
        {
            // ReplaceVideo runs once per address, each time on the list built by the step before,
            // so n addresses build n intermediate lists. Addresses not in the list change nothing.
            foreach (var macAdd in macAddresses)
            {
                var video = new Video
                {
                    MacAddress = macAdd,
                    Image = null,
                    State = FetchState.Unconnected,
                };

                current = ReplaceVideo(current, macAdd, video);
            }

            return current;
        }

        /// <summary>
        /// CameraList Videoの変更タイプリデュース
        /// </summary>
        /// <param name="current">現在の値</param>
        /// <param name="action">実行アクション</param>
        /// <returns>変更タイプ</returns>
        private static ChangeType ReduceChangeType(ChangeType current, IAction action)
        {
            // The tag depends only on the action. Actions not listed here, such as
            // IPollingFailedAction, keep the previous tag even though they change the list, so a
            // tag stays in place until an action listed here arrives.
            return action switch
            {
                CameraListRestoredAction => ChangeType.Restored,
                ImageFetchedAction => ChangeType.Video,
                MainWindowClosingAction => ChangeType.Initial,
                ImportButtonClickedAction => ChangeType.Initial,
                ConnectedCameraRemovedAction => ChangeType.Decreased,

                // Videoリストの変化のみ
                CameraConnectionCompletedAction
                or ImageFetchingAction
                or StandbyUpdatedAction
                or CameraConnectFailedAction => ChangeType.ValueChanged,

                // それ以外
                _ => current,
            };
        }
    }
}
