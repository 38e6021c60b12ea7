// Stand-in for Rewired's controller-template interfaces that src/Rewired/IFlightPedalsTemplate.cs builds on.
namespace Rewired.ControllerTemplates
{
	public interface IControllerTemplate { }

	public interface IControllerTemplateAxis { }
}
