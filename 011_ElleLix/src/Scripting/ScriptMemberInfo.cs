using System;
using System.Reflection;

namespace ElleLix.Scripting
{
    /// <summary>
    /// Provides a clean interface between the compiler and IScriptable objects.
    /// Provides <see cref="IScriptable"/> objects information about their operating context.
    /// </summary>
    public class ScriptMemberInfo : MarshalByRefObject
    {
        /// <summary>
        /// ContextObject stays fixed as the graphic the script was compiled against, while Instance
        /// moves down to whichever embedded graphic was looked up last.
        /// </summary>
        IScriptable ContextObject;
        IScriptable Instance;
        object CompileContext;

        /// <summary>
        /// Set when an embedded graphic lookup resolves back to the current instance. In that case
        /// the lookup returns null and Instance is left unchanged.
        /// </summary>
        public bool RefersToSelf;


        public ScriptMemberInfo(IScriptable contextObject, object compileContext)
        {
            // Lookups begin at the context graphic itself.
            this.ContextObject = this.Instance = contextObject;
            this.CompileContext = compileContext;
        }

        /// <summary>
        /// Implements an ad hoc interface to the Inner ScriptHost.
        /// </summary>
        /// <param name="mi">Member to lookup in the script host</param>
        /// <returns>True if the member is scriptable</returns>
        internal bool IsScriptable(MemberInfo mi)
        {
            return Instance.IsScriptable(mi, ContextObject);
        }

        /// <summary>
        /// The type of the script host
        /// </summary>
        /// <returns>Invoke this.Instance.GetType() and return the result</returns>
        internal Type GetOuterType()
        {
            return Instance.GetType();
        }

        /// <summary>
        /// The inner script host control.
        /// </summary>
        /// <returns>Invoke this.Instance.InnerControlType and return the result</returns>
        internal Type GetInnerType()
        {
            return Instance.InnerControlType;
        }

        /// <summary>
        /// Return the type of an embedded object.
        /// </summary>
        internal Type GetEmbeddedGraphicType(string name)
        {
            // A successful lookup rebinds Instance, so later calls resolve against the embedded
            // graphic. Use Clone first to keep the outer position.
            object o = Instance.GetEmbeddedGraphic(name, CompileContext);
            if (o != null)
            {
                // A graphic naming itself is flagged here instead of being treated as a step down.
                // This keeps Instance unchanged and tells the caller through RefersToSelf.
                if (object.ReferenceEquals(o, Instance))
                {
                    RefersToSelf = true;
                    return null;
                }
                else
                {
                    // The host returns IScriptable, so this cast only restores the static type.
                    Instance = (IScriptable)o;
                    return o.GetType();
                }
            }
            return null;
        }

        /// <summary>
        /// Type of a custom property.
        /// </summary>
        /// <param name="name">Name of the custom property.</param>
        /// <returns>Type of the Custom Property</returns>
        internal Type GetCustomPropertyType(string name)
        {
            // The name is resolved on the current Instance, but ContextObject is still passed so
            // the host knows which graphic the script belongs to.
            return Instance.GetCustomPropertyType(name, ContextObject, CompileContext);
        }

        /// <summary>
        /// Gets the location of the InnerControl for this instance.
        /// </summary>
        internal string GetInnerControlAssemblyLocation()
        {
            Type type = GetInnerType();

            // Throws if InnerControlType returns null.
            return type.Assembly.Location;
        }

        /// <summary>
        /// Make a copy of this object.
        /// </summary>
        internal ScriptMemberInfo Clone()
        {
            // The copy keeps the current Instance, so a lookup made on the copy does not move the
            // original.
            return new ScriptMemberInfo(ContextObject, CompileContext, Instance);
        }

        ScriptMemberInfo(IScriptable contextObject, object compileContext, IScriptable instance)
        {
            this.ContextObject = contextObject;
            this.CompileContext = compileContext;
            this.Instance = instance;
        }

        /// <summary>
        /// Drops the graphic references. The object must not be used for lookups after this.
        /// </summary>
        public void Clear()
        {
            ContextObject = null;
            Instance = null;
        }
    }
}
