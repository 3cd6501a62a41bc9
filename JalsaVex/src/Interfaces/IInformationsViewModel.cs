/*
 * Declares, for use inside this assembly only, a back command, introductory text entries, the
 * UAType values, and single AlimText entries for four hygiene levels, multi-activity, production
 * and transformation, and closing text.
 */
using JalsaVex.Business;
using JalsaVexModel;
using System.Collections.Generic;
using System.Windows.Input;

namespace JalsaVex.Interfaces
{
    internal interface IInformationsViewModel
    {
        ICommand BackCommand { get; }

        IEnumerable<AlimText> StartedTexts { get; }

        IEnumerable<UAType> UaTypes { get; }

        AlimText HygieneLevelA { get; }

        AlimText HygieneLevelB { get; }

        AlimText HygieneLevelC { get; }

        AlimText HygieneLevelD { get; }

        AlimText MultiActivity { get; }

        AlimText ProductionTransformation { get; }

        AlimText EndText { get; }
    }
}
