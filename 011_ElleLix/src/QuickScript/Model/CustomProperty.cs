/*
 * Named property on an instance expression; FullName prefixes the name with an Embedded instance's
 * FullName, e.g. "Parent.Name".
 */
namespace ElleLix.QuickScript.Model
{
	internal class CustomProperty : Expression
	{
		public readonly string Name;
		public readonly Expression Instance;
		public CustomProperty(string name, Expression instance, System.Type type)
			: base(type)
		{
			Name = name;
			Instance = instance;
		}
		public string FullName
		{
			get
			{
				return (Instance is Embedded) ? (Instance as Embedded).FullName + "." + Name : Name;
			}
		}
	}
}
