using System;
using System.Collections.Generic;
using System.Reflection;
using System.Collections;

namespace ElleLix.QuickScript.Model
{
    /// <summary>Represents the 'null' literal in QuickScript</summary>
    public sealed class Null : Constant 
    {
        /// <summary>
        /// The constant carries a null type, since the literal has no .NET type of its own.
        /// </summary>
        public Null() : base(null) {}
    }
	
    /// <summary>Represents the greater than or equal operator</summary>
    public class GreaterThanOrEqual : Comparison 
	{
        public GreaterThanOrEqual( Expression leftOperand, Expression rightOperand ) : base(leftOperand, rightOperand) {}

        /// <summary>
        /// A single shared delegate is used for every instance, because the comparison holds no
        /// state.
        /// </summary>
        private readonly static CompareDoublesFunction Func = new CompareDoublesFunction( Runtime.QuickCompare.GreaterThanOrEqual );

        protected override CompareDoublesFunction CompareDoubles { get { return Func; } }
    }
    
    /// <summary>Represents a call to a constructor</summary>
    public sealed class Constructor : Expression 
    {
        /// <summary>
        /// Constructor taking an array of Expressions
        /// </summary>
        public Constructor( ConstructorInfo ci, params Expression[] arguments) : this( ci, (IList)arguments) {}
        
        /// <summary>
        /// Constructor taking an IList of Expressions
        /// </summary>
        public Constructor( ConstructorInfo ci, IList arguments ) : base( (ci==null) ? null : ci.ReflectedType )
        {
            ConstructorInfo = ci;
            Arguments = arguments;
        }

        /// <summary>
        /// Used only for value types with no matching constructor, representing default
        /// initialisation. ConstructorInfo stays null and the argument list is empty.
        /// </summary>
        private Constructor(Type type) : base(type)
        {
            ConstructorInfo = null;
            
            Arguments = new ArrayList();       // empty
        }

        public static Constructor Create( Type type, IList arguments )
        {
            // For a reference type with no matching constructor this returns null. The caller has
            // to report the error.
            ConstructorInfo ci = Binder.GetConstructorInfo( type, GetTypes(arguments) );
            if ( ci == null ) 
            {
                if ( type.IsValueType )
                    return new Constructor(type);

                return null;
            }
            
            return new Constructor( ci, arguments );
        }

        /// <summary>The constructor</summary>
        public readonly ConstructorInfo ConstructorInfo;
        /// <summary>The arguments</summary>
        public readonly IList Arguments;
       
        /// <summary>Walk Expression class heirarchy to collect all classes in order.</summary>
        /// <param name="list">List of expressions.</param>
        public override void GetAllExpressions( IList list )
        {
            list.Add( this );
            
            foreach ( Expression e in Arguments)
                e.GetAllExpressions( list );
        }

        /// <summary>
        /// When there is no ConstructorInfo (default value-type construction), the assembly comes
        /// from the node's type instead.
        /// </summary>
        public override Assembly GetReferencedAssembly()
        {
            if ( ConstructorInfo == null )
                return this.Type.Assembly;
            else
                return ConstructorInfo.DeclaringType.Assembly;
        }

        /// <summary>Return the Constructors Parameter Array.</summary>
        /// <returns>Array of Parameters.</returns>
        public ParameterInfo[] Parameters 
        {
            // Gives an empty array, not null, when there is no ConstructorInfo, so callers can
            // iterate without a check.
            get{  return (ConstructorInfo == null) ? new ParameterInfo[0] : ConstructorInfo.GetParameters(); }
        }
    }

    /// <summary>Represents a property of a COM object obtained using late binding</summary>
    public sealed class ComProperty : Expression 
    {
        public readonly Expression Instance;
        public readonly string PropertyName;

        /// <summary>
        /// The type is always object, because a late-bound COM property has no type known at
        /// compile time.
        /// </summary>
        public ComProperty( Expression instance, String propertyName ) : base (typeof(object))
        {
            Instance = instance;
            PropertyName = propertyName;
        }

        public override void GetAllExpressions( IList list )
        {
            list.Add( this );

            // Instance must be non-null, or this walk throws.
            Instance.GetAllExpressions( list );
        }
    }

    public interface ICodeSpan
    {
        CodeSpan CodeSpan { get; }
    }
}
