/*
 * Extends IControllerTemplate with three read-only axes: left pedal, right pedal and slide.
 */
using Rewired.ControllerTemplates;

namespace Rewired
{
	public interface IFlightPedalsTemplate : IControllerTemplate
	{
		IControllerTemplateAxis leftPedal { get; }

		IControllerTemplateAxis rightPedal { get; }

		IControllerTemplateAxis slide { get; }
	}
}
