/*
 * Chooses a GalroVel tool implementation from the configuration's UI category, initializes it and
 * runs it to completion on the calling thread. InitTool stores the tool in _tool only after Init
 * succeeds, and only then does RunTool call Run followed by Deinit.
 */
using GalroVel;

namespace LordeZa
{
    public class ToolManager
    {
        IGalroVelBase _tool;

        private bool InitTool(BGToolConfigData configData)
        {
            if (configData.ToolType == BGToolType.UnDefined)
            {
                return false;
            }

            // This parameterless GalroVelEx stays in use for any category the switch does not
            // list, while UnDefined gets a GalroVelEx built with the file name.
            IGalroVelBase tool = new GalroVelEx();

            switch (configData.UICategory)
            {
                case BGTUICategory.Cleaner:
                    tool = new GalroVelFileCleaner(configData.BgtFileName);
                    break;
                case BGTUICategory.Deduplicator:
                    tool = new GalroVelDeduplicator(configData.BgtFileName);
                    break;
                case BGTUICategory.Organizer:
                    tool = new GalroVelOrganizer(configData.BgtFileName);
                    break;
                case BGTUICategory.UnDefined:
                    tool = new GalroVelEx(configData.BgtFileName);
                    break;
                default:
                    break;
            }

            // On Init failure the configuration is never applied and _tool keeps its previous
            // value.
            bool isOK = tool.Init();
            if (!isOK)
                return isOK;

            tool.SetConfigData(configData);
            _tool = tool;
            return isOK;
        }

        public void RunTool(BGToolConfigData configData)
        {
            if (InitTool(configData))
            {
                _tool.Run();
                // Deinit follows Run only for a tool whose Init succeeded.
                _tool.Deinit();
            }
        }
    }
}
