/*
 * Plugs board-specific behaviour into the host's plugin interfaces: two variable types that format
 * the firmware version and the model code, and hooks that run before parameters are updated and
 * before one is written. BeforeUpdateParameter edits the caller's list in place. It puts the
 * password first, places a fixed group of speed and current settings right after it, and removes
 * several entries. BeforeWriteParameter clamps the two speed settings to the board's limit
 * parameters. Both hooks get an Inverter from Inverter.GetInstance, which reads the board's own
 * lists at the moment of the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PcProtLibrary;
using WMonNet;
using WMonNet.Controller;

namespace ALDATEC
{
    class VersionVar : GesVar
    {
        internal VersionVar()
            : base((int) IDVars.Version, 0, TVarDef.TYPE_USHORT)
        {
        }

        public override string strValue
        {
            get
            {
                // Values up to 255 print as one number. Larger ones are split into high and low
                // byte, so 0x0203 (515) prints as "2.3".
                if (this.value <= 255)
                    return String.Format("{0}", this.value);
  
                return String.Format("{0}.{1}", (this.value >> 8) & 0xFF, this.value & 0xFF);
            }
        }
    }

    /// <summary>
    /// Model code shown in uppercase hex without padding: 8296 prints as "2068".
    /// </summary>
    class ModelVar : GesVar
    {
        internal ModelVar()
            : base((int) IDVars.Model, 0, TVarDef.TYPE_USHORT)
        {
        }

        public override string strValue
        {
            get { return String.Format("{0:X}", this.value); }
        }
    }
    
    /// <summary>
    /// Each property read returns a new variable holding 0, so no instance is shared between reads.
    /// </summary>
    public class SDF2066Vars : IPluginVariables
    {
        public GesVar Model
        {
            get
            {
                return new ModelVar();
            }
        }

        public GesVar Version
        {
            get
            {
                return new VersionVar();
            }
        }
    }

    public class SFD2066Events : IPluginEvent
    {
        /// <summary>
        /// Moves the first parameter with this id to position index. Returns true only when it was
        /// found and moved, so callers advance their index only then and absent ids leave no gap.
        /// Later duplicates with the same id stay where they are.
        /// </summary>
        private static bool Reorder(IList<GesVar> parameters, IDPars id, int index)
        {
            var result = false;
     
            var item = parameters.FirstOrDefault(i => i.idVar == (int)id);

            if (item != null)
            {
                if (parameters.Remove(item))
                {
                    try
                    {
                        parameters.Insert(index, item);
                        result = true;
                    }
                    catch
                    {
                        
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Example: [MaxSpeed, Password, PolarCouples, HoursRun] becomes [Password, PolarCouples,
        /// MaxSpeed]. The password goes to slot 0, PolarCouples to 1 and MaxSpeed to 2, and
        /// HoursRun is dropped.
        /// </summary>
        public void BeforeUpdateParameter(TBoard dscBoard, Board board, IList<GesVar> parameters)
        {   
           var index = 0;

            var newParameters = new List<GesVar>();

            // Forza la "password"
            var passwordParameter = parameters.FirstOrDefault(i => i.idVar == (Int32)IDPars.Password);

            // A password parameter that is not in the list is made here (a 16-bit parameter, as
            // on the boards) and put in front too; an existing one gets moved to the front.
            if (passwordParameter == null)
                passwordParameter = new GesVar((Int32)IDPars.Password, 0, TVarDef.TYPE_USHORT) { IsParameter = true };

            var inverter = Inverter.GetInstance(dscBoard, board);

            if(inverter != null)
                passwordParameter.setValue(inverter.Password);
         
            parameters.Remove(passwordParameter);
            parameters.Insert(index++, passwordParameter);

            var defaultSet = parameters.FirstOrDefault(i => i.idVar == (Int32)IDPars.DefaultSet);

            if (defaultSet != null)
                parameters.Remove(defaultSet);

            // The order of these calls is the resulting order after the password; each parameter
            // that is found lands right after the previous one.
            if(Reorder(parameters, IDPars.PolarCouples, index))
                index++;

            if (Reorder(parameters, IDPars.LimitMinSpeed, index))
                index++;

            if (Reorder(parameters, IDPars.LimitMaxSpeed, index))
                index++;

            if (Reorder(parameters, IDPars.MinSpeed, index))
                index++;

            if (Reorder(parameters, IDPars.MaxSpeed, index))
                index++;

            if (Reorder(parameters, IDPars.MaxCurrentTech, index))
                index++;

            if (Reorder(parameters, IDPars.MaxCurrentUser, index))
                index++;
            
            // Only the first entry with each of these ids is removed.
            var speedReference = parameters.FirstOrDefault(i => i.idVar == (Int32)IDPars.SpeedReference);

            if (speedReference != null)
                parameters.Remove(speedReference);

            var address = parameters.FirstOrDefault(i => i.idVar == (Int32)IDPars.Address);

            if (address != null)
                parameters.Remove(address);

            var minutesRun = parameters.FirstOrDefault(i => i.idVar == (Int32)IDPars.MinutesRun);

            if (minutesRun != null)
                parameters.Remove(minutesRun);

            var hoursRun = parameters.FirstOrDefault(i => i.idVar == (Int32)IDPars.HoursRun);

            if (hoursRun != null)
                parameters.Remove(hoursRun);
        }

        /// <summary>
        /// A MinSpeed below LimitMinSpeed is raised to it and a MaxSpeed above LimitMaxSpeed is
        /// lowered to it. The code compares raw values and copies the limit's printable value. With
        /// LimitMinSpeed holding 500, a MinSpeed of 300 takes the limit's value, while 700 is kept;
        /// other ids pass through untouched.
        /// </summary>
        public void BeforeWriteParameter(TBoard dscBoard, Board board, GesVar parameter)
        {
            if(parameter == null)
                return;
            
            if ((Int32)IDPars.MinSpeed == parameter.idVar)
            {
                // GetInstance returns null only when dscBoard is null; then there is no limit.
                var inverter = Inverter.GetInstance(dscBoard, board);

                var item = inverter?.LimitMinSpeed;

                if (item != null)
                    if (item.value > parameter.value)
                        parameter.setPrintableValue(item.PrintableValue);                 
            }

            if ((Int32)IDPars.MaxSpeed == parameter.idVar)
            {
                var inverter = Inverter.GetInstance(dscBoard, board);

                var item = inverter?.LimitMaxSpeed;

                if (item != null)
                    if (item.value < parameter.value)
                        parameter.setPrintableValue(item.PrintableValue);
            }
        }
    }
}
