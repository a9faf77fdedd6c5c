namespace DanteStageBox.Driver
{
   using System;
   using System.Collections.Generic;
   using System.Linq;
   using System.Timers;

   /// <summary>
   /// Sweeps the gain of every line input between a start and end value on a timer, turning round
   /// at each end.
   /// </summary>
   internal sealed class ConditionConverter : IDisposable
   {
      public const uint activePath = 1000;
      private volatile bool optionsPosition;
      private readonly ToolboxLayout[] messageSet;
      /// <summary>
      /// Default 10000 ms over 500 steps gives a 20 ms timer tick.
      /// </summary>
      private double lineCache = 10000;
      private float sessionID = 0f;
      private uint lineID = 500;
      private readonly Timer nodeID;
      private float endInit = 1.0f;
      private float nodeInitialized;
      private float containerEnabled;

      public ConditionConverter(IEnumerable<ToolboxLayout> activePath)
      {
         this.messageSet = activePath.ToArray();

         // Create timer that fires at the step update interval
         this.nodeID = new Timer(this.ReplacePage) { AutoReset = true };
         this.nodeID.Elapsed += this.ReplaceConnection;

         this.DisableCommand();
      }

      /// <summary>
      /// Gets or sets the sweep duration, in milliseconds.
      /// </summary>
      public double QuotePciture
      {
         get
         {
            return this.lineCache;
         }

         set
         {
            if (this.nodeID.Enabled)
            {
               throw new InvalidOperationException("Can not change sweep duration while programme is underway");
            }

            this.lineCache = value;
            // Setting either the step count or the duration updates the interval.
            this.nodeID.Interval = this.ReplacePage;
         }
      }

      /// <summary>
      /// Gets or sets the number of steps between the start value and the end value.
      /// </summary>
      public uint ChangeFile
      {
         get
         {
            return this.lineID;
         }

         set
         {
            this.lineID = value;
            this.nodeID.Interval = this.ReplacePage;
            this.DisableCommand();
         }
      }

      /// <summary>
      /// Gets or sets the initial value.
      /// </summary>
      public float OrderDeployment
      {
         get
         {
            return this.sessionID;
         }

         set
         {
            this.sessionID = value;

            // The end is pushed up so it stays at least 1 above the start; start 5 with end 5.5
            // moves end to 6.
            if (this.sessionID >= this.endInit - 1.0f)
            {
               this.endInit = this.sessionID + 1.0f;
            }

            this.DisableCommand();
         }
      }

      /// <summary>
      /// Gets or sets the end value
      /// </summary>
      public float ViewRegistry
      {
         get
         {
            return this.endInit;
         }

         set
         {
            this.endInit = value;

            // The start is pulled down to keep the 1-unit gap; end 3 with start 2.5 moves start to
            // 2.
            if (this.endInit <= this.sessionID + 1.0f)
            {
               this.sessionID = this.endInit - 1.0f;
            }

            this.DisableCommand();
         }
      }

      /// <summary>
      /// Gets a value indicating whether the ramp generator is active or not.
      /// </summary>
      public bool RebuildDockingPane
      {
         get
         {
            return this.nodeID.Enabled;
         }
      }

      /// <summary>
      /// Starts the ramp generator, if it is not running.
      /// </summary>
      /// <returns><c>True</c> if the ramp generator is started by this function, otherwise <c>false</c>.</returns>
      public bool BatchBuildOptions()
      {
         if (this.RebuildDockingPane)
         {
            return false;
         }

         // Reset the current value
         this.nodeInitialized = this.OrderDeployment;

         // Start generator
         this.nodeID.Start();

         return true;
      }

      /// <summary>
      /// Stops the ramp generator, if it is running.
      /// </summary>
      /// <returns><c>True</c> if the ramp generator is stopped by this function, otherwise, <c>false</c>.</returns>
      public bool NavigateFile()
      {
         if (!this.RebuildDockingPane)
         {
            return false;
         }

         this.nodeID.Stop();

         return true;
      }

      private double ReplacePage
      {
         get
         {
            // A step count of zero divides to infinity, which the timer rejects.
            return (float)this.QuotePciture / (float)this.ChangeFile;
         }
      }

      private void DisableCommand()
      {
         // Per-tick change; from 0 to 1 over 500 steps each tick adds 0.002.
         this.containerEnabled = (this.ViewRegistry - this.OrderDeployment) / (float)this.ChangeFile;
      }

      private void ReplaceConnection(object activePath, ElapsedEventArgs optionsPosition)
      {
         this.IncreaseOutline();
      }

      private void IncreaseOutline()
      {
         var UpdateApp = this.nodeInitialized + this.containerEnabled;

         // Check that limit has not been exceeded, if so restore variable back to clamp the maximum value and change direction
         if (UpdateApp >= this.ViewRegistry)
         {
            // Reversing the sign and clamping to the limit makes the sweep bounce between start
            // and end.
            this.containerEnabled = -1.0f * this.containerEnabled;
            UpdateApp = this.ViewRegistry;
         }
         else if (UpdateApp <= this.OrderDeployment)
         {
            this.containerEnabled = -1.0f * this.containerEnabled;
            UpdateApp = this.OrderDeployment;
         }

         // Send the new value to devices
         this.OpenSelection(UpdateApp);

         // Update current value
         this.nodeInitialized = UpdateApp;
      }

      private void OpenSelection(float activePath)
      {
         // Only LineEditor inputs are swept; outputs and other inputs are skipped.
         var HmReturn = from device in this.messageSet
                        from deviceIOCollection in device.DeviceIOCollections
                                from input in deviceIOCollection.Inputs.OfType<LineEditor>()
                                select input;

         foreach (var input in HmReturn)
         {
            input.IncreaseBitmap.RequestSet(activePath);
         }
      }

      public void Dispose()
      {
         this.SearchMenuItem(true);
      }

      private void SearchMenuItem(bool activePath)
      {
         if (activePath && !this.optionsPosition)
         {
            // The handler is removed before stopping so no further tick reaches devices once
            // dispose begins.
            this.nodeID.Elapsed -= this.ReplaceConnection;
            this.nodeID.Stop();
            this.nodeID.Dispose();

            // The flag makes a second Dispose do nothing.
            this.optionsPosition = true;
         }
      }
   }
}
