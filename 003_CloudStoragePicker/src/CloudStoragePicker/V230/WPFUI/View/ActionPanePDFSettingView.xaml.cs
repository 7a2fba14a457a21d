/*
 * Code-behind for the PDF settings page of the action pane. InitDataContext creates the view model
 * with the owner handle, the animation flag and the optional toggle switch. It also passes
 * AdjustPaneCursor and SlideAnimation as callbacks, then sets the view model as the DataContext
 * and hooks ActionPanePDFSetScrollViewer to the notifier. The view model uses the first callback
 * to lock or unlock PDFSettingGrid and the second to run the base class slide with that grid as
 * the target. On Loaded, the page gives the view model its NavigationService and moves keyboard
 * focus to the first tab stop, so InitDataContext has to run before loading.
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
    public partial class ActionPanePDFSettingView
    {
        #region // -+- Constructor -+-               

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ActionPanePDFSettingView()
        {
            // InitializeComponent creates PDFSettingGrid and ActionPanePDFSetScrollViewer from
            // XAML; InitDataContext and AdjustPaneCursor both depend on them existing.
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
        /// <param name="pdfButton">PDF設定のトグルスイッチ　スライドアニメーション時に使用</param>
        public void InitDataContext(ISlideScrollBarNotifier slidScrollBarNotifier, IntPtr owner, bool isAnimation
            , Controls.ToggleSlider pdfButton = null)
        {
            // PDF設定用ビューモデル作成
            var encryptSettingViewModel = new ActionPanePDFSettingViewModel(owner, AdjustPaneCursor, isAnimation, SlideAnimation, pdfButton);
            // The Loaded handler reads this DataContext later; without it the view model would
            // have no NavigationService.
            DataContext = encryptSettingViewModel;

            // スクロールバーの表示・非表示に通知する
            ActionPanePDFSetScrollViewer.Init(this, slidScrollBarNotifier);
        }

        /// <summary>
        /// カーソルの表示制御
        /// </summary>
        /// <param name="enable">true:矢印　false:砂時計</param>
        protected override void AdjustPaneCursor(bool enable)
        {
            // The base class sets the cursor; this override adds the grid lock and the focus
            // restore after it.
            base.AdjustPaneCursor(enable);

            // Setting IsEnabled to false disables every child of the grid, so the PDF settings
            // cannot be edited while the pane is busy.
            PDFSettingGrid.IsEnabled = enable;

            // Focus is restored only when enable is true; when it is false, the grid is simply
            // locked.
            if (enable)
            {
                // カーソル制御が無効になったタイミングでフォーカスを当てる
                // これが無いとキーボード操作ができない

                // IKeyboardInputSinkのインスタンスは取得するタイミングによって取れないらしい
                var sink = PresentationSource.FromVisual(this) as IKeyboardInputSink;

                // PresentationSource.FromVisual returns null if the page is not yet connected to a
                // window, so the null check skips focusing in that state.
                if (sink != null)
                {
                    // 初期フォーカスをあてる
                    sink.TabInto(new TraversalRequest(FocusNavigationDirection.First));
                }
            }
        }
        #endregion

        #region // ActionPanePDFSettingViewPage_Loaded
        /// <summary>
        /// PDF変換設定画面 ロード完了時
        /// </summary>
        /// <param name="sender">メッセージの送信元</param>
        /// <param name="e">イベントパラメータ</param>
        private void ActionPanePDFSettingViewPage_Loaded(object sender, RoutedEventArgs e)
        {
            // DataContextを基底クラスにも認識させる
            var viewModel = DataContext as ActionPaneViewModelBase;

            // When the DataContext is not an ActionPaneViewModelBase, the page gets neither
            // navigation support in its view model nor initial focus.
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
            //      タイミング２：ActionPaneRootUIからPDF設定UIに遷移した後にスライドする

            // HACK    スライド処理は、ActionPaneViewクラスに定義したものを共通処理として使用する
            //      しかし、スライド時に表示テキストの（下線表示を含める）１８０度回転処理が ActionPaneViewクラスのAnimationCompletedでしかできない
            //      なので、共通処理でいい感じに実行できない
            //      →なので特例で存在するのが、SlideAnimationメソッド
            //      しかし、特例すぎる処理になっているのがやや残念
            // HACK    処理の流れ
            //       ActionPaneViewクラスの定数の呼び庫ページのActionPanePDFSettingViewクラスのSlideAnimationメソッド→ActionPaneViewクラスの共通処理メソッド
            base.SlideAnimation(isAnimated, navigateToActionPaneRootPageAction, isSlideIn, target: PDFSettingGrid);
        }

        #endregion
    }
}
