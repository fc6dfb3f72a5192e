/*
 * Carries an animal's type with an event; the type is fixed when the args are constructed and
 * exposed read-only through AnimalType.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay.Animals
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    public class AnimalEventArgs : EventArgs
    {
        private readonly AnimalType animalType;

        public AnimalEventArgs(AnimalType animalType)
        {
            this.animalType = animalType;
        }

        [SuppressMessage(
            "Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", 
            Justification = "Remove when implemented.")]
        public AnimalType AnimalType
        {
            get
            {
                return this.animalType;
            }
        }
    }
}
