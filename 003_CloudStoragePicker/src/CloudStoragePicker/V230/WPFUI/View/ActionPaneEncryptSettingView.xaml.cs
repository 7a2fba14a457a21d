/*
 * Code-behind for the encryption settings page of the action pane. InitDataContext builds the view
 * model from the owner handle, the progress bar callback for the parent window, the animation flag
 * and the optional toggle switch. It also passes AdjustPaneCursor and SlideAnimation as callbacks,
 * so the view model can lock EncryptSettingGrid and run the base class slide on that grid. It then
 * sets the view model as the DataContext and hooks the scroll viewer to the notifier. On Loaded,
 * the page gives the view model its NavigationService and moves focus to the first tab stop.
 * Clicking a hyperlink passes the link's absolute URI to Process.Start and marks the event
 * handled, so the frame's own navigation does not run.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Navigation;
using CloudStoragePicker.V230.WPFUI.ViewModel;

namespace CloudStoragePicker.V230.WPFUI.View
{
    /// <summary>
    /// ActionPaneソースファイルに付加する設定を管理する画面
    /// </summary>
    public partial class ActionPaneEncryptSettingView
    {
        #region // -+- Constructor -+-               

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ActionPaneEncryptSettingView()
        {
            // InitializeComponent creates EncryptSettingGrid, ActionPaneEncryptScrollViewer and
            // the hyperlinks wired to Hyperlink_RequestNavigate, so it must run before any other
            // member touches them.
            InitializeComponent();
        }
        #endregion

        #region // -+- Public Function -+-
        /// <summary>
        /// 画面データコンテキスト初期化
        /// </summary>
        /// <param name="slidScrollBarNotifier">スクロールバーの表示・非表示を通知する</param>
        /// <param name="owner">親ウィンドウのハンドル</param>
        /// <param name="callback">親ウィンドウのプログレスバー設定コールバック</param>
        /// <param name="isAnimation">アニメーション適用フラグ</param>
        /// <param name="encryptButton">暗号化のトグルスイッチ　スライドアニメーション時に使用</param>
        public void InitDataContext(ISlideScrollBarNotifier slidScrollBarNotifier, IntPtr owner, IWpfCallback callback, bool isAnimation
            , Controls.ToggleSlider encryptButton = null)
        {
            // 暗号化設定用ビューモデル作成
            var encryptSettingViewModel = new ActionPaneEncryptSettingViewModel(owner, callback, AdjustPaneCursor, isAnimation, SlideAnimation, encryptButton);
            // This is the only place the DataContext is set. The Loaded handler casts it to
            // ActionPaneViewModelBase, so InitDataContext must be called before the page loads for
            // navigation to reach the view model.
            DataContext = encryptSettingViewModel;

            // スクロールバーの表示・非表示に通知する
            ActionPaneEncryptScrollViewer.Init(this, slidScrollBarNotifier);
        }

        /// <summary>
        /// カーソルの表示制御
        /// </summary>
        /// <param name="enable">true:矢印　false:砂時計</param>
        protected override void AdjustPaneCursor(bool enable)
        {
            // The base call sets the cursor first; this page then locks or unlocks its own grid
            // and, when unlocking, restores focus.
            base.AdjustPaneCursor(enable);

            // Disabling the grid also disables all its child controls, which blocks input for as
            // long as enable is false.
            EncryptSettingGrid.IsEnabled = enable;

            // Only the unlock path touches focus, because focus cannot usefully be placed inside a
            // disabled grid.
            if (enable)
            {
                // カーソル制御が無効になったタイミングでフォーカスを当てる
                // これが無いとキーボード操作ができない

                // IKeyboardInputSinkのインスタンスは取得するタイミングによって取れないらしい
                var sink = PresentationSource.FromVisual(this) as IKeyboardInputSink;

                // FromVisual gives null when the page has no presentation source yet, for example
                // before it is shown, and the focus step is then skipped.
                if (sink != null)
                {
                    // 初期フォーカスをあてる
                    sink.TabInto(new TraversalRequest(FocusNavigationDirection.First));
                }
            }
        }

        #endregion

        #region // ActionPaneEncryptSettingViewPage_Loaded
        /// <summary>
        /// 暗号化設定画面 ロード完了時
        /// </summary>
        /// <param name="sender">メッセージの送信元</param>
        /// <param name="e">イベントパラメータ</param>
        private void ActionPaneEncryptSettingViewPage_Loaded(object sender, RoutedEventArgs e)
        {
            // DataContextを基底クラスにも認識させる
            var viewModel = DataContext as ActionPaneViewModelBase;

            // The whole handler depends on the DataContext being an ActionPaneViewModelBase. When
            // it is not, neither the navigation service nor the initial focus is set.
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
            //      タイミング２：ActionPaneRootUIから暗号化設定UIに遷移した後にスライドする

            // HACK    スライド処理は、ActionPaneViewクラスに定義したものを共通処理として使用する
            //      しかし、スライド時に表示テキストの（下線表示を含める）１８０度回転処理が ActionPaneViewクラスのAnimationCompletedでしかできない
            //      なので、共通処理でいい感じに実行できない
            //      →なので特例で存在するのが、SlideAnimationメソッド
            //      しかし、特例すぎる処理になっているのがやや残念
            // HACK    処理の流れ
            //       ActionPaneViewクラスの定数の呼び庫ページのActionPaneEncryptSettingViewクラスのSlideAnimationメソッド→ActionPaneViewクラスの共通処理メソッド
            base.SlideAnimation(isAnimated, navigateToActionPaneRootPageAction, isSlideIn, target: EncryptSettingGrid);
        }
        #endregion

        #region // Hyperlink_RequestNavigate
        /// <summary>
        /// ハイパーリンククリック時の処理
        /// </summary>
        /// <param name="sender">リンクを押下したオブジェクト</param>
        /// <param name="e">発生したイベント</param>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // インターネットブラウザを開いて指定したURLを開く
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));

            // テンプレートが既定のハンドラを使用しないように設定
            e.Handled = true;
        }
        #endregion
    }
}
