/*
 * Code-behind for the conversion settings page of the action pane. InitDataContext builds the view
 * model and gives it the owner window handle, the animation flag and the optional toggle switch.
 * It also hands over two callbacks: AdjustPaneCursor, which locks or unlocks ConvertSettingGrid,
 * and SlideAnimation, which passes ConvertSettingGrid to the base class slide routine. The
 * resulting view model becomes the DataContext, and the scroll viewer is hooked to the scroll bar
 * notifier. When the page loads, the Loaded handler reads that DataContext, gives it the page's
 * NavigationService and moves keyboard focus to the first tab stop. InitDataContext therefore has
 * to run before the page loads.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using CloudStoragePicker.V230.WPFUI.ViewModel;

namespace CloudStoragePicker.V230.WPFUI.View
{
    /// <summary>
    /// ActionPaneソースファイルに付加する設定を管理する画面
    /// </summary>
    public partial class ActionPaneConvertSettingView
    {
        #region // -+- Constructor -+-               

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ActionPaneConvertSettingView()
        {
            // InitializeComponent creates the XAML elements, such as ConvertSettingGrid and
            // ActionPaneConvertScrollViewer, that the other methods use, so it must run before any
            // of them.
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
        /// <param name="ConvertButton">変換設定のトグルスイッチ　スライドアニメーション時に使用</param>
        public void InitDataContext(ISlideScrollBarNotifier slidScrollBarNotifier, IntPtr owner, bool isAnimation
            , Controls.ToggleSlider ConvertButton = null)
        {
            // 変換設定用ビューモデル作成
            var encryptSettingViewModel = new ActionPaneConvertSettingViewModel(owner, AdjustPaneCursor, isAnimation, SlideAnimation, ConvertButton);
            // The Loaded handler reads back the object stored here; if InitDataContext has not run
            // by then, the view model never receives the NavigationService.
            DataContext = encryptSettingViewModel;

            // スクロールバーの表示・非表示に通知する
            ActionPaneConvertScrollViewer.Init(this, slidScrollBarNotifier);
        }

        /// <summary>
        /// カーソルの表示制御
        /// </summary>
        /// <param name="enable">true:矢印　false:砂時計</param>
        protected override void AdjustPaneCursor(bool enable)
        {
            // The base class handles the cursor first; this override then adds the grid lock and
            // the focus restore on top of it.
            base.AdjustPaneCursor(enable);

            // In WPF, IsEnabled = false also disables every child element, so no setting can be
            // changed while enable is false.
            ConvertSettingGrid.IsEnabled = enable;

            // Focus is only restored when the pane is unlocked; a call with false just locks the
            // grid and changes the cursor.
            if (enable)
            {
                // カーソル制御が無効になったタイミングでフォーカスを当てる
                // これが無いとキーボード操作ができない

                // IKeyboardInputSinkのインスタンスは取得するタイミングによって取れないらしい
                var sink = PresentationSource.FromVisual(this) as IKeyboardInputSink;

                // FromVisual returns null while the page is not connected to a presentation
                // source, and in that case focusing is skipped without error.
                if (sink != null)
                {
                    // 初期フォーカスをあてる
                    sink.TabInto(new TraversalRequest(FocusNavigationDirection.First));
                }
            }
        }
        #endregion

        #region // ActionPaneConvertSettingViewPage_Loaded
        /// <summary>
        /// 変換設定画面 ロード完了時
        /// </summary>
        /// <param name="sender">メッセージの送信元</param>
        /// <param name="e">イベントパラメータ</param>
        private void ActionPaneConvertSettingViewPage_Loaded(object sender, RoutedEventArgs e)
        {
            // DataContextを基底クラスにも認識させる
            var viewModel = DataContext as ActionPaneViewModelBase;

            // If the DataContext is not an ActionPaneViewModelBase, this handler does nothing: no
            // navigation service is passed on and focus is not moved.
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
            //      タイミング２：ActionPaneRootUIから変換設定UIに遷移した後にスライドする

            // HACK    スライド処理は、ActionPaneViewクラスに定義したものを共通処理として使用する
            //      しかし、スライド時に表示テキストの（下線表示を含める）１８０度回転処理が ActionPaneViewクラスのAnimationCompletedでしかできない
            //      なので、共通処理でいい感じに実行できない
            //      →なので特例で存在するのが、SlideAnimationメソッド
            //      しかし、特例すぎる処理になっているのがやや残念
            // HACK    処理の流れ
            //       ActionPaneViewクラスの定数の呼び庫ページのActionPaneConvertSettingViewクラスのSlideAnimationメソッド→ActionPaneViewクラスの共通処理メソッド
            base.SlideAnimation(isAnimated, navigateToActionPaneRootPageAction, isSlideIn, target: ConvertSettingGrid);
        }

        #endregion
    }
}
