/*
 * Kinds of flow item; Beeline is the arrow line linking two others.
 */
namespace WorkflowDesigner.Workflow
{
    /// <summary>
    /// 流程图元的类型
    /// </summary>
    public enum FlowItemType
    {
        Unknown,
        Start,
        End,
        Normal,
        Condition,
        Beeline
    }
}
