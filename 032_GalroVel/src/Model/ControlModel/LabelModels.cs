/*
 * Holds the label models in an observable collection, so bound views are told of added or removed
 * items. Init initializes each item in its current order.
 */
using System.Collections.ObjectModel;
using System.Reflection;

namespace GalroVel.Model.ControlModel
{
    /// <summary>
    /// 提示标签数据集
    /// </summary>
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class LabelModels : ObservableCollection<LabelModel>
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public LabelModels()
            : base()
        {

        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            foreach (var item in Items)
            {
                item.Init();
            }
        }
    }
}
