/*
 * Code-behind for the resize settings page of the action pane. InitDataContext creates the view
 * model with the owner handle, the animation flag and the optional toggle switch. It also passes
 * AdjustPaneCursor, which locks or unlocks ResizeSettingGrid, and SlideAnimation, which runs the
 * base class slide with ResizeSettingGrid as the target. The view model becomes the DataContext,
 * and ActionPaneResizeScrollViewer is hooked to the scroll bar notifier. On Loaded, the page gives
 * the view model its NavigationService and moves focus to the first tab stop, so InitDataContext
 * must run before the page loads.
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
    public partial class ActionPaneResizeSettingView
    {
        #region // -+- Constructor -+-               

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ActionPaneResizeSettingView()
        {
            // InitializeComponent creates ResizeSettingGrid and ActionPaneResizeScrollViewer,
            // which InitDataContext and AdjustPaneCursor use, so it must come first.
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
        /// <param name="resizeButton">リサイズ設定のトグルスイッチ　スライドアニメーション時に使用</param>
        public void InitDataContext(ISlideScrollBarNotifier slidScrollBarNotifier, IntPtr owner, bool isAnimation
            , Controls.ToggleSlider resizeButton = null)
        {
            // リサイズ設定用ビューモデル作成
            var resizeSettingViewModel = new ActionPaneResizeSettingViewModel(owner, AdjustPaneCursor, isAnimation, SlideAnimation, resizeButton);
            // The Loaded handler reads this DataContext back; if it is unset when the page loads,
            // navigation never reaches the view model.
            DataContext = resizeSettingViewModel;

            // スクロールバーの表示・非表示に通知する
            ActionPaneResizeScrollViewer.Init(this, slidScrollBarNotifier);
        }

        /// <summary>
        /// カーソルの表示制御
        /// </summary>
        /// <param name="enable">true:矢印　false:砂時計</param>
        protected override void AdjustPaneCursor(bool enable)
        {
            // The base class sets the cursor before this page locks or unlocks its grid.
            base.AdjustPaneCursor(enable);

            // Turning IsEnabled off also disables every child of the grid, so the resize settings
            // cannot be changed while enable is false.
            ResizeSettingGrid.IsEnabled = enable;

            // Focus is restored only on unlock; when enable is false, the method just locks the
            // grid.
            if (enable)
            {
                // カーソル制御が無効になったタイミングでフォーカスを当てる
                // これが無いとキーボード操作ができない

                // IKeyboardInputSinkのインスタンスは取得するタイミングによって取れないらしい
                var sink = PresentationSource.FromVisual(this) as IKeyboardInputSink;

                // The sink is null while the page is not connected to a presentation source, and
                // in that case no focus is set.
                if (sink != null)
                {
                    // 初期フォーカスをあてる
                    sink.TabInto(new TraversalRequest(FocusNavigationDirection.First));
                }
            }
        }
        #endregion

        #region // ActionPaneResizeSettingViewPage_Loaded
        /// <summary>
        /// リサイズ設定画面 ロード完了時
        /// </summary>
        /// <param name="sender">メッセージの送信元</param>
        /// <param name="e">イベントパラメータ</param>
        private void ActionPaneResizeSettingViewPage_Loaded(object sender, RoutedEventArgs e)
        {
            // DataContextを基底クラスにも認識させる
            var viewModel = DataContext as ActionPaneViewModelBase;

            // Nothing happens on load unless the DataContext is an ActionPaneViewModelBase, as set
            // by InitDataContext.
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
            //      タイミング２：ActionPaneRootUIからリサイズ設定UIに遷移した後にスライドする

            // HACK    スライド処理は、ActionPaneViewクラスに定義したものを共通処理として使用する
            //      しかし、スライド時に表示テキストの（下線表示を含める）１８０度回転処理が ActionPaneViewクラスのAnimationCompletedでしかできない
            //      なので、共通処理でいい感じに実行できない
            //      →なので特例で存在するのが、SlideAnimationメソッド
            //      しかし、特例すぎる処理になっているのがやや残念
            // HACK    処理の流れ
            //       ActionPaneViewクラスの定数の呼び庫ページのActionPaneResizeSettingViewクラスのSlideAnimationメソッド→ActionPaneViewクラスの共通処理メソッド
            base.SlideAnimation(isAnimated, navigateToActionPaneRootPageAction, isSlideIn, target: ResizeSettingGrid);
        }
        #endregion
    }
}
