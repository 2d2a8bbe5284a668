/*
 * Tracks how many attempts remain for two PINs and two PUKs. A new instance, Clear and Initialise
 * all reset the counters to 3 PIN and 9 PUK tries. Update overwrites all four at once with no
 * checks, so out-of-range values can be stored and are judged only when IsValid is called. IsValid
 * gives a three-way answer: null when every counter is -1, false when any counter lies outside its
 * range, and otherwise true.
 */
namespace Galrotro.Data
{
    using System.Text;

    public sealed class PinPukStatus
    {
        /// <summary>
        /// These are the backing fields for the four properties, and each setter stores whatever
        /// int it receives.
        /// </summary>
        private int remainingPin1;
        private int remainingPuk1;
        private int remainingPin2;
        private int remainingPuk2;

        public PinPukStatus()
        {
            this.Initialise();
        }

        public int RemainingPin1
        {
            get
            {
                return this.remainingPin1;
            }
            set
            {
                this.remainingPin1 = value;
            }
        }

        public int RemainingPin2
        {
            get
            {
                return this.remainingPin2;
            }
            set
            {
                this.remainingPin2 = value;
            }
        }

        public int RemainingPuk1
        {
            get
            {
                return this.remainingPuk1;
            }
            set
            {
                this.remainingPuk1 = value;
            }
        }

        public int RemainingPuk2
        {
            get
            {
                return this.remainingPuk2;
            }
            set
            {
                this.remainingPuk2 = value;
            }
        }

        public void Clear()
        {
            this.Initialise();
        }

        /// <summary>
        /// The defaults of 3 per PIN and 9 per PUK fall inside the ranges IsValid accepts, 0 to 3
        /// for PINs and 0 to 10 for PUKs, so a fresh or cleared status reports true.
        /// </summary>
        public void Initialise()
        {
            this.remainingPin1 = 3;
            this.remainingPin2 = 3;
            this.remainingPuk1 = 9;
            this.remainingPuk2 = 9;
        }

        public bool? IsValid()
        {
            // This check must come before the range test, because -1 would fail that test; only
            // the exact all -1 combination yields null, so -1, 3, 9, 9 still gives false.
            if (this.remainingPin1 == -1 && this.remainingPin2 == -1 && this.remainingPuk1 == -1 && this.remainingPuk2 == -1)
            {
                return null;
            }
            // Returns false when any count is out of range, a PIN at 4 or more or at -1 or less or
            // a PUK at 11 or more or at -1 or less. Example: 5, 2, 9, 9 gives false, but 3, 2, 9, 9
            // gives true.
            if (((this.remainingPin1 >= 4) || (this.remainingPin1 <= -1)) || (((this.remainingPin2 >= 4) || (this.remainingPin2 <= -1)) || (((this.remainingPuk1 >= 11) || (this.remainingPuk1 <= -1)) || ((this.remainingPuk2 >= 11) || (this.remainingPuk2 <= -1)))))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The arguments run pin1, pin2, puk1, puk2, which is not the order the fields are declared
        /// in, so callers must match the parameter names.
        /// </summary>
        public void Update(int pin1, int pin2, int puk1, int puk2)
        {
            this.remainingPin1 = pin1;
            this.remainingPin2 = pin2;
            this.remainingPuk1 = puk1;
            this.remainingPuk2 = puk2;
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("PinPukStatus => ");
            builder.Append("RemainingPin1:");
            builder.Append(this.remainingPin1);
            builder.Append(";RemainingPin2:");
            builder.Append(this.remainingPin2);
            builder.Append(";RemainingPuk1:");
            builder.Append(this.remainingPuk1);
            builder.Append(";RemainingPuk2:");
            builder.Append(this.remainingPuk2);
            return builder.ToString();
        }
    }
}
