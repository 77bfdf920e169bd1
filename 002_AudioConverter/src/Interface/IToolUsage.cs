/*
 * A tool of the main window: processes one task, or all tasks at once, with the export settings
 * and tells whether it succeeded.
 */
using AudioConverter.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AudioConverter.Interface
{
    /// <summary>
    /// 功能工具
    /// </summary>
    public interface IToolUsage
    {
        Task<bool> StartProcess(AudioProcessTaskModel model, SaveSettings settings);

        Task<bool> StartProcess(List<AudioProcessTaskModel> models, SaveSettings settings);
    }
}
