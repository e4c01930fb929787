namespace ElleLix.Visualization.GraphicLibraryPublic
{
    /// <summary>The host's evaluator of failover expressions; the monitor gets their values.</summary>
    public interface IIntouchFailoverExpressionMgr
    {
        bool AddExpression(string expression, IDataChangeCallback monitor, out bool isExpressionConstant);
        void RemoveExpression(IDataChangeCallback monitor);
        void SubscribeExpression(IDataChangeCallback monitor);
    }
}
