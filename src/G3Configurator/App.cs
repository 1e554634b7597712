/*
 * Loads referenced assemblies from byte arrays stored in this program's resources when the runtime
 * cannot find them. The constructor hooks AssemblyResolve. The handler turns the requested name
 * into a resource key and looks it up in Properties.Resources. If bytes are found it loads them;
 * otherwise it returns null, so resolution fails as usual.
 */
using System;
using System.Linq;
using System.Resources;
using System.Windows;

namespace G3Configurator
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : System.Windows.Application
	{
        public App()
        {
			
			AppDomain.CurrentDomain.AssemblyResolve += this.CurrentDomain_AssemblyResolve;
        }

		private System.Reflection.Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
		{
			System.Reflection.Assembly result = null;
			string name;
			if (args.Name.Contains(','))
			{
				name = args.Name.Substring(0, args.Name.IndexOf(','));
			}
			else
			{
				name = args.Name.Replace(".dll", "");
			}
			// Resource keys use underscores, so "My.Lib" is looked up as "My_Lib".
			name = name.Replace(".", "_");
			// Keys ending in "_Resources" are never looked up, and null is returned for them.
			if (!name.EndsWith("_Resources"))
			{
                byte[] nameBytes = null;
                try
                {
                    // Lookup failures are swallowed, so a missing key just leaves nameBytes null.
                    nameBytes = (byte[])new ResourceManager(this.GetType().Namespace + ".Properties.Resources", System.Reflection.Assembly.GetExecutingAssembly()).GetObject(name);
                }
                catch (Exception)
               {
                    
                }
				if (nameBytes == null)
				{
                    // Retries with a fixed base name in case the App type's namespace differs from
                    // the resource namespace.
                    try
                    {
						// Refactoring resources references in Visual Studio sometimes messes things up.
						// Using "Find all references" and looking into "Properties.Resources.Designer.cs" 
						// will uncover broken references. Simply fix them.
                        nameBytes = (byte[])new ResourceManager("G3Configurator.Properties.Resources", System.Reflection.Assembly.GetExecutingAssembly()).GetObject(name);
                    }
                    catch (Exception)
                    {

                    }
                }
                if (nameBytes != null)
                {
                    result = System.Reflection.Assembly.Load(nameBytes);
                }
			}
			return result;
		}
    }
}
