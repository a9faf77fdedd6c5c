/*
 * Prints a table of Dante browsing activity counts to the console and compares the current browser
 * snapshot with the one saved on the previous call. A lock serializes calls so that reading,
 * printing and replacing the saved snapshot happen as one step. Each row is keyed by a snapshot in
 * a dictionary whose label value both fills the first column and sets the row order. The last and
 * difference rows appear only when an earlier snapshot exists and the difference shows some
 * activity.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.CmdInterp.OutputFormatting;


namespace PRIRORA.DanteDotNet.Diagnostics.Browsing
{

    //
    // Prints browsing summary diagnostics to console/terminal
    //
    public sealed class SummaryPrinter
    {
        /// <summary>
        /// Null until the first print completes; after that it holds the snapshot shown by the
        /// previous call.
        /// </summary>
        private ActivitySnapshot  lastSnapshot;
        private readonly object   syncRoot =  new object();


        public SummaryPrinter()
        {
        }


        public void PrintSummaryToConsole()
        {
            lock ( syncRoot )
            {
                var  rowLabels  =  new RowLabels();


                Console.WriteLine( "Dante browsing summary (browsing start time: {0}).", DanteAPI.Browser.BuildTime );

                var  currentSnapshot  =  DanteAPI.Browser.ActivitySnapshot;

                // The current row is always present, so the first call prints a single row.
                rowLabels.Labels  =  new Dictionary < ActivitySnapshot, SnapshotLabel >
                {
                                { 
                                    currentSnapshot, 
                                    SnapshotLabel.Current 
                                }
                };

                if ( lastSnapshot !=  null )
                {
                    var  difference  =  currentSnapshot                         .
                                                    Subtract( lastSnapshot );

                    // When nothing changed since the last call, only the current row is printed.
                    if ( difference.AnyActivity )
                    {
                        rowLabels.Labels.Add( lastSnapshot, SnapshotLabel.Last       );
                        rowLabels.Labels.Add( difference,   SnapshotLabel.Difference );
                    }
                }

                Console.WriteLine(
                    new  Tabulator < ActivitySnapshot >
                    (
                        new [] 
                        {
                            new ColumnDefinition < ActivitySnapshot >( "",       rowLabels.GetLabel                                   ),
                            new ColumnDefinition < ActivitySnapshot >( "time",   snapshot => snapshot.Timestamp.TimeOfDay             ),
                            new ColumnDefinition < ActivitySnapshot >( "net",    snapshot => snapshot.NetworkChangeCount              ),
                            new ColumnDefinition < ActivitySnapshot >( "nodes",  snapshot => snapshot.NodeChangeCount                 ),
                            new ColumnDefinition < ActivitySnapshot >( "adds",   snapshot => snapshot.NodeAdditionCount               ),
                            new ColumnDefinition < ActivitySnapshot >( "mods",   snapshot => snapshot.NodeModificationCount           ),
                            new ColumnDefinition < ActivitySnapshot >( "rems",   snapshot => snapshot.NodeRemovalCount                ),
                            new ColumnDefinition < ActivitySnapshot >( "socks",  snapshot => snapshot.SocketsChangeCount              ),
                        }
                    )
                    .Tabulate
                    (
                        //  The Order of rows in the output table will be determined by
                        //  the enum value of each snapshot's label.
                        //
                        from category  in  rowLabels.Labels
                        orderby  category.Value
                        select   category.Key,
                        false
                    )
                );

                 // Saved after printing, so the next call's difference covers the interval between
                 // the two prints.
                 lastSnapshot  =  currentSnapshot;
            }
        }

        #region  SnapshotLabel enum and helper Classes


        //
        // Enables identification of individual rows by type
        //
        private  enum  SnapshotLabel
        {
            /// <summary>
            /// Declaration order sets row order through the orderby: current first, then last, then
            /// difference.
            /// </summary>
            Current,
            Last,
            Difference
        } 

    

        private  sealed  class  RowLabels
        {
            public  Dictionary< ActivitySnapshot, SnapshotLabel >  Labels;


            //
            // Returns the label of the given snapshot row
            //
            internal  object  GetLabel( ActivitySnapshot  snapshot )
            {
                // The indexer throws for a snapshot that is not a key, but only keys of this
                // dictionary are passed to the tabulator.
                return  this.Labels[ snapshot ];
            }
        }

        #endregion
    }
}
