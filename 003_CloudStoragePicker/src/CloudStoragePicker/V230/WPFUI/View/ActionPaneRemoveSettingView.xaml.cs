/*
 * Code-behind for the action pane page that removes document properties. InitDataContext builds
 * the view model from the owner handle, the animation flag, the AdjustPaneCursor and
 * SlideAnimation callbacks, and a list of property entries. It does not pass the toggle switch on.
 * GetPropertyList builds that list from the page resources: every key containing
 * "RMPDPropertyName_" gives one pair of the resource text, with double quotes removed, and the
 * number left over once the prefix is taken out of the key. For example, a key
 * "RMPDPropertyName_3" whose value is "\"Author\"" gives ("Author", 3). The pairs come back sorted
 * by name using the default string comparer. On Loaded, the page gives the view model its
 * NavigationService and moves focus to the first tab stop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using CloudStoragePicker.V230.WPFUI.Controls;
using CloudStoragePicker.V230.WPFUI.ViewModel;

namespace CloudStoragePicker.V230.WPFUI.View
{
    /// <summary>
    /// ActionPaneソースファイルに付加する設定を管理する画面
    /// </summary>
    public partial class ActionPaneRemoveSettingView
    {
        #region // -+- Field -+-
        /// <summary>
        /// メタデータ名を定義した画面リソースのキーの接頭辞
        /// </summary>
        private static string PropertyKeyName = "RMPDPropertyName_";
        #endregion

        #region // -+- Constructor -+-               

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ActionPaneRemoveSettingView()
        {
            // InitializeComponent loads both the page elements and the Resources dictionary that
            // GetPropertyList scans, so the property list can only be built after this call.
            InitializeComponent();
        }
        #endregion

        #region // -+- Public Function -+-
        /// <summary>
        /// 画面データコンテキスト初期化
        /// </summary>
        /// <param name="slidScrollBarNotifier">スクロールバーの表示・非表示を通知する</param>        
        /// <param name="owner">親ウィンドウのハンドル</param>
        /// <param name="isAnimation">アニメーション適用フラグ</param>
        /// <param name="ConvertButton">トグルスイッチ（本画面では未使用）</param>
        public void InitDataContext(ISlideScrollBarNotifier slidScrollBarNotifier, IntPtr owner, bool isAnimation
            , CloudStoragePicker.V230.WPFUI.Controls.ToggleSlider ConvertButton = null)
        {
            // 削除設定用ビューモデル作成
            var removeSettingViewModel = new ActionPaneRemoveSettingViewModel(owner, AdjustPaneCursor,
                                                                              isAnimation,
                                                                              SlideAnimation,
                                                                              GetPropertyList());
                                                                              // GetPropertyList runs while the constructor
                                                                              // arguments are evaluated, before the view model
                                                                              // exists. If no resource key matches, the list
                                                                              // passed in is empty. This assignment is a separate
                                                                              // statement, and the DataContext it sets is what the
                                                                              // Loaded handler later reads.
                                                                              DataContext = removeSettingViewModel;

            // スクロールバーの表示・非表示に通知する
            ActionPaneRemoveScrollViewer.Init(this, slidScrollBarNotifier);
        }

        /// <summary>
        /// メタデータ一覧リスト取得
        /// </summary>
        /// <returns>メタデータ一覧</returns>
        private List<KeyValuePair<string, int>> GetPropertyList()
        {
            // 戻り値初期化
            var ret = new List<KeyValuePair<string, int>>();

            // WPF画面のリソースに定義された、"RMPDPropertyName_"を含む定数を抽出する
            foreach (string rmpropname in Resources.Keys.Cast<string>().Where(x => x.Contains(PropertyKeyName)))
            {
                // 画面リソースから指定したキーで文字列を抽出する
                var propertyName = (string)Resources[rmpropname];

                // ""の付加を除去する
                propertyName = propertyName.Replace("\"", "");

                // キーのサフィックスを抽出して、引数として渡す
                var idx = Convert.ToInt32(rmpropname.Replace(PropertyKeyName, ""));

                // 戻り値にメタデータ名と数値を追加
                ret.Add(new KeyValuePair<string, int>(propertyName, idx));
            }

            // メタデータ名で ソートをかけて返却する
            return ret.OrderBy(x => x.Key).ToList();
        }

        /// <summary>
        /// カーソルの表示制御
        /// </summary>
        /// <param name="enable">true:矢印　false:砂時計</param>
        protected override void AdjustPaneCursor(bool enable)
        {
            // The base class changes the cursor first; this override then locks or unlocks
            // RemoveSettingGrid and, when unlocking, restores focus.
            base.AdjustPaneCursor(enable);

            // Disabling the grid disables all the property controls inside it, so nothing can be
            // changed while enable is false.
            RemoveSettingGrid.IsEnabled = enable;

            // Focus is only moved on unlock; a call with false leaves focus where it is.
            if (enable)
            {
                // カーソル制御が無効になったタイミングでフォーカスを当てる
                // これが無いとキーボード操作ができない

                // IKeyboardInputSinkのインスタンスは取得するタイミングによって取れないらしい
                var sink = PresentationSource.FromVisual(this) as IKeyboardInputSink;

                // FromVisual returns null when the page is not attached to a presentation source,
                // and the focus step is then skipped.
                if (sink != null)
                {
                    // 初期フォーカスをあてる
                    sink.TabInto(new TraversalRequest(FocusNavigationDirection.First));
                }
            }
        }
        #endregion

        #region // ActionPaneRemoveSettingViewPage_Loaded
        /// <summary>
        /// 削除設定画面 ロード完了時
        /// </summary>
        /// <param name="sender">メッセージの送信元</param>
        /// <param name="e">イベントパラメータ</param>
        private void ActionPaneRemoveSettingViewPage_Loaded(object sender, RoutedEventArgs e)
        {
            // DataContextを基底クラスにも認識させる
            var viewModel = DataContext as ActionPaneViewModelBase;

            // If InitDataContext has not set an ActionPaneViewModelBase as the DataContext, this
            // handler does nothing.
            if (viewModel != null)
            {
                // ナビゲーションサービスをビューモデルに渡す
                viewModel.NavigationService = NavigationService;

                // IKeyboardInputSinkのインスタンスを取得する
                var sink = PresentationSource.FromVisual(this) as IKeyboardInputSink;

                // ページに遷移したタイミングで、フォーカスをあてる
                // フォーカスを当てないと、常に１つ目のリストにフォーカスが当たる
                sink.TabInto(new TraversalRequest(FocusNavigationDirection.First));
            }
        }
        #endregion       

        #region // SlideAnimation
        /// <summary>
        /// アニメーション実行
        /// </summary>
        /// <remarks>継承先(PaneView)で実装すること</remarks>        
        /// <param name="isAnimated">アニメーション適用</param>
        /// <param name="navigateToActionPaneRootPageAction">ナビゲートするページのOnNavigatedToイベントを実行する</param>
        /// <param name="isSlideIn">右からスライドインするか</param>
        private void SlideAnimation(bool isAnimated, EventHandler navigateToActionPaneRootPageAction, bool isSlideIn)
        {
            // HACK OnNavigateToのタイミングでスライドする
            //      例）
            //      タイミング１：EncryptSettingUIからActionPaneRootUIに戻ってきた時にスライドする
            //      タイミング２：ActionPaneRootUIから削除設定UIに遷移した後にスライドする

            // HACK    スライド処理は、ActionPaneViewクラスに定義したものを共通処理として使用する
            //      しかし、スライド時に表示テキストの（下線表示を含める）１８０度回転処理が ActionPaneViewクラスのAnimationCompletedでしかできない
            //      なので、共通処理でいい感じに実行できない
            //      →なので特例で存在するのが、SlideAnimationメソッド
            //      しかし、特例すぎる処理になっているのがやや残念
            // HACK    処理の流れ
            //       ActionPaneViewクラスの定数の呼び庫ページのActionPaneRemoveSettingViewクラスのSlideAnimationメソッド→ActionPaneViewクラスの共通処理メソッド
            base.SlideAnimation(isAnimated, navigateToActionPaneRootPageAction, isSlideIn, target: RemoveSettingGrid);
        }

        #endregion
    }
}
