using ElleLix.Visualization.GraphicLibraryPublic;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>An expression client code can subscribe; aaExpression is the one kind.</summary>
    public interface IExpression
    {
        string ExpressionString { get; set; }
    }

    /// <summary>Told when the value of a subscribed expression changes.</summary>
    public interface IExpressionDataChangeCallback
    {
        void OnExpressionDataChange(int userData);
    }

    /// <summary>Lets client code subscribe expressions on the graphic's data.</summary>
    public interface IExpressionSubscription
    {
        void Subscribe(IExpression expression, IExpressionDataChangeCallback callback, int userData, out int handle);
        void Unsubscribe(int handle);
        void Activate(int handle);
        void Suspend(int handle);
        bool GetStatusSimple(ref aaErrorState p_aaErrorState, ref aaQuality p_quality);
    }
}
