/*
 * Values a stream of periodic payments on two lives, weighting each payment by survival, discount
 * and cumulative indexation. The constructor stores the inputs, reads both lives' table values at
 * the end of the deferral, and works out which payment carries the first indexation. It then fills
 * the payment list by calling computePrest for payments 1 to total_payments in order. computePrest
 * advances the shared age fields and appends to the index list whenever it gets past its early
 * returns, so it must run once per payment number in ascending order. getSum then adds the stored
 * payments.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ActuarialFunctions
{
    internal class JSClass
    {
        private double age1 = 0;
        private double[] lx1 = null;
        private double[] interet = null;
        private double age2 = 0;
        private double[] lx2 = null;
        private double reversion = 0;
        private double garantie = 0;
        private double differe = 0;
        private double annpaye = 0;
        private double[] indexation = null;
        private double first_age_index = 0;
        private double freq = 0;
        private bool due = false;
        private bool qxpre = false;
        private bool certain_reduced;
        private double pcmar = 0;
        private double fraction_first_index = 0;
        private double freq_inc;
        private double inc;
        private double lx1_base;
        private double lx2_base;

        // Variables used within the loops.
        private double tmp = 0, index_year = 0, fia = 0, age1_tmp = 0, age2_tmp = 0;
        private double index_cumul = 1, index_cumul_prev_year = 1;
        private int total_payments = 0;

        /// <summary>
        /// 1-based number of the first payment that carries an indexation step; later steps fall
        /// every freq payments after it.
        /// </summary>
        private int nbPaimentsAvantIndexation;
        private bool must_index;


        // to store prests
        List<double> prests = null;
        // to store indexes
        List<double> indexes = null;

        public JSClass(double age1, double[] lx1, double[] interet,
            double age2, double[] lx2, double reversion, double garantie, double differe,
            double annpaye, double[] indexation,
            double first_age_index, double freq, bool due, bool qxpre, bool certain_reduced, double pcmar,
            double fraction_first_index, int total_payments
            )
        {
            prests = new List<double>();
            indexes = new List<double>();

            this.age1 = age1;
            this.lx1 = lx1;
            this.interet = interet;
            this.age2 = age2;
            this.lx2 = lx2;
            this.reversion = reversion;
            this.garantie = garantie;
            this.differe = differe;
            this.annpaye = annpaye;
            this.indexation = indexation;
            this.first_age_index = first_age_index;
            this.freq = freq;
            this.due = due;
            this.qxpre = qxpre;
            this.certain_reduced = certain_reduced;
            this.fraction_first_index = fraction_first_index;
            this.pcmar = pcmar;

            freq_inc = 1 / freq;
            inc = !due ? -freq_inc : 0;

            lx1_base = Utility.interpolateLx(lx1, age1 + differe);
            lx2_base = Utility.interpolateLx(lx2, age2 + differe);

            must_index = Utility.IsIndexed(indexation);

            tmp = 0.0;
            // A first_age_index of -1 puts the first indexation one year after payments start at
            // age1 + differe; otherwise it is the later of that start and the given age.
            if (first_age_index == -1)
            {
                tmp = age1 + differe + 1.0;
            }
            else
            {
                tmp = Math.Max(age1 + differe, first_age_index);
            }

            // Number of payment before first indexation
            double aux = (freq * (tmp - age1 - differe));
            // Periods until the first indexation are snapped to a whole number when within 1e-7,
            // so values such as 12.0000001 do not push the ceiling up. Example: freq 12, age1 65,
            // differe 0, first_age_index -1 gives aux 12, so payment 13 is the first indexed one.
            double aux1 = Math.Round(aux);
            if (Math.Abs(aux1 - aux) < 0.0000001)
            {
                aux = aux1;
            }
            nbPaimentsAvantIndexation = (int)(1 + Math.Ceiling(aux));
            fia = (Math.Ceiling(aux) / freq) + age1 + differe;

            this.total_payments = total_payments;
            age1_tmp = age1 + differe;
            age2_tmp = age2 + differe;

            // Compute all annuity first due on annuity payment dates
            computeAllPrest();
        }

        public void computeAllPrest()
        {
            // Position 0 is a placeholder so list position i matches payment i, and indexes[0] = 1
            // is the base that the first payment's index multiplies.
            prests.Add(0);
            indexes.Add(1);
            for (int i = 1; i <= total_payments; i++)
            {
                prests.Add(computePrest(i));
            }
        }

        public double getSum()
        {
            return prests.Sum();
        }

        public double computePrest(int numPaiment)
        {
            // With neither life in the table at the end of the deferral, every payment is zero.
            if (lx1_base == 0.0 && lx2_base == 0.0)
            {
                return 0.0;
            }

            // Add one payment to the ages of individuals.
            if ((numPaiment != 1 && due == true) || due == false)
            {
                // Payments in advance put payment 1 at age + differe, so only later payments step
                // the ages by 1/freq; payments in arrears step on every payment. Example freq 12,
                // due: payment 3 falls at age + differe + 2/12.
                age1_tmp += freq_inc;
                age2_tmp += freq_inc;
            }

            double prest;

            double l1 = Utility.interpolateLx(lx1, age1_tmp);
            double l2 = Utility.interpolateLx(lx2, age2_tmp);

            // No payment once life 1 is out of the table, unless a reversion is payable and life 2
            // is still in it.
            if ((l1 == 0 && reversion == 0) || (l1 == 0 && l2 == 0))
            {
                return 0.0;
            }

            // Discount over the time elapsed since age1, the deferral included.
            double vt = Utility.VT(interet, age1_tmp - age1);

            // Survival ratios from the end of the deferral are set to 0 when a base or current
            // value is zero, which avoids dividing by zero.
            double p1;
            if (lx1_base == 0 || l1 == 0)
            {
                p1 = 0.0;
            }
            else
            {
                p1 = l1 / lx1_base;
            }

            double p2;
            if (lx2_base == 0 || l2 == 0)
            {
                p2 = 0.0;
            }
            else
            {
                p2 = l2 / lx2_base;
            }

            // r2 weights life 1 alive; r3 weights life 2 alive with life 1 dead, times the
            // reversion share. Example: p1 0.9, p2 0.95, reversion 0.6 gives r3 = 0.95 * 0.6 * 0.1
            // = 0.057.
            double r2 = p1;
            double r3 = p2 * reversion * (1 - p1);

            // Compute index for current time
            tmp = 1.0;
            if (must_index)
            {
                if (numPaiment >= nbPaimentsAvantIndexation || nbPaimentsAvantIndexation == 1)
                {
                    // Steps fall only a whole number of years after the first indexed payment:
                    // with freq 12 and first indexed payment 13, they fall on 13, 25, 37 and so
                    // on.
                    if ((numPaiment - nbPaimentsAvantIndexation) / freq == (int)((numPaiment - nbPaimentsAvantIndexation) / freq))
                    {
                        // 1 / VT is the cumulative growth from the indexation schedule, and its
                        // ratio to the value a year earlier gives that year's rate, e.g. 0.02 at a
                        // flat 2 percent; the first step is scaled by fraction_first_index.
                        index_cumul = 1 / Utility.VT(indexation, age1_tmp - age1);
                        index_cumul_prev_year = 1 / Utility.VT(indexation, age1_tmp - 1 - age1);
                        index_year = (index_cumul / index_cumul_prev_year - 1);
                        if (numPaiment == nbPaimentsAvantIndexation)
                        {
                            tmp = 1 + index_year * fraction_first_index;
                        }
                        else
                        {
                            tmp = 1 + index_year;
                        }
                    }
                }
            }

            // The cumulative index is the previous payment's times this step, which is why
            // payments must be computed in order.
            indexes.Add(indexes[numPaiment - 1] * tmp);

            double s2 = indexes[numPaiment];
            double part_surv;

            // Compute only up to last annuity payment date
            if (numPaiment / freq > annpaye)
            {
                // numPaiment / freq is a double division, so with freq 12 and annpaye 10, payment
                // 120 still counts and payment 121 is zero.
                prest = 0.0;
            }
            else
            {
                double durrente;
                // Payments 1 and 2 both test as 1/freq elapsed, and later payment n tests as (n -
                // 1)/freq.
                if (numPaiment == 1)
                {
                    durrente = numPaiment / freq;
                }
                else
                {
                    durrente = (numPaiment - 1) / freq;
                }

                // Inside the guarantee, life 2's survival is ignored: the payment is either full,
                // or full while life 1 lives and the reversion share otherwise.
                if (durrente <= garantie)
                {
                    // The part of the garantie period where the pension after the first death depends on the type of pension guaranteed
                    if (certain_reduced)
                    {
                        // pension is reduced for reversion and received by both
                        part_surv = r2 + (1 - r2) * reversion;
                    }
                    else
                    {
                        // pension is equal for reversion and received by both
                        part_surv = 1;
                    }
                }
                else
                {
                    ///AJOUT POUR PCMAR
                    part_surv = r2 + r3 * pcmar;
                }
                // Example beyond the guarantee with r2 0.9, r3 0.057 and pcmar 1: part_surv is
                // 0.957 times the discount times the cumulative index.
                prest = part_surv * vt * s2;
            }
            return prest;
        }
    }
}
