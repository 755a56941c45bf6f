/*
 * Configures and runs an MDX federation step on the server. Its properties hold the connection,
 * the cube, three merge flags, member limits and sizes, and collections of forced measures, forced
 * base entities and included entities. Execute passes all of them to
 * BoardServerProcedureInterface.Mdx. Each collection is created on first read, and each has an
 * array-shaped ForSerialization twin that rebuilds it on write. Changing CubeName from one name to
 * another resets IncludedEntities. The step reports Server as its execution side and asks for the
 * context to be saved after it runs.
 */
using BoardBaseClasses;
using BoardClientLibrary;
using BoardServerInterface;
using BoardSharedStructures;
using BoardUtilities;
using BoardUtilities.Globalization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;

namespace Procedures.Action
{
    [Serializable]
    public class MdxAction : AbstractAction
    {
        private string m_ConnectionName;
        private string m_CubeName;

        /// <summary>
        /// The three merge flags start true, so a new action merges entity definitions, entity
        /// members and cube definitions unless turned off.
        /// </summary>
        private bool m_EntitiesDefsMerge = true;
        private bool m_EntitiesMembersMerge = true;
        private bool m_CubesDefsMerge = true;



        /// <summary>
        /// Starts at 0 and is passed to the server unchanged; no range check is made here.
        /// </summary>
        private int m_MembersCutoff;
        /// <summary>
        /// Null until the ForcedBaseEntities getter first builds it, or after null is assigned.
        /// </summary>
        private List<StringWrapper> m_ForcedBaseEntities;

        private List<StringWrapper> m_ForcedMeasures;
        /// <summary>
        /// Starts true, so a new action sends UseMembersCount on.
        /// </summary>
        private bool _useMembersCount = true;
        private bool _joinHierarchies;
        private bool _isBw;
        private short _codeDescWidth;
        /// <summary>
        /// The increment starts at 10, while CodeDescWidth starts at 0.
        /// </summary>
        private short _codeDescIncrement = 10;
        private bool _rollUpHierarchies;

        /// <summary>
        /// Keyed by entity name. It is null until first read, and again after a cube change clears
        /// it.
        /// </summary>
        private Dictionary<String, List<String>> m_IncludedEntities;

        /// <summary>
        /// Starts true, so hierarchy consistency is checked unless turned off.
        /// </summary>
        private bool _CheckHierarchiesConsistency = true;

        public bool CheckHierarchiesConsistency
        {
            get { return _CheckHierarchiesConsistency; }
            set { _CheckHierarchiesConsistency = value; NotifyPropertyChanged("CheckHierarchiesConsistency"); }
        }


        /// <summary>
        /// Starts at 0 and, like the other settings, is sent as is to the server.
        /// </summary>
        private short _MembersToSample;
        public short MembersToSample
        {
            get { return _MembersToSample; }
            set
            {
                _MembersToSample = value;
                NotifyPropertyChanged("MembersToSample");
            }
        }



        public short CodeDescWidth
        {
            get
            {
                return _codeDescWidth;
            }
            set
            {
                _codeDescWidth = value;
                NotifyPropertyChanged("CodeDescWidth");
            }
        }

        public short CodeDescIncrement
        {
            get
            {
                return _codeDescIncrement;
            }
            set
            {
                _codeDescIncrement = value;
                NotifyPropertyChanged("CodeDescIncrement");
            }
        }

        public bool IsBW
        {
            get
            {
                return _isBw;
            }
            set
            {
                _isBw = value;
                NotifyPropertyChanged("IsBW");
            }
        }

        public bool RollUpHierarchies
        {
            get
            {
                return _rollUpHierarchies;
            }
            set
            {
                _rollUpHierarchies = value;
                NotifyPropertyChanged("RollUpHierarchies");
            }
        }

        /// <summary>
        /// Usato solo per SAP, sfrutta la capacita' di BW 7.0
        /// per scaricare da DB i set affetti da navigazioni e
        /// condizioni.
        /// </summary>
        public bool UseMembersCount
        {
            get
            {
                return _useMembersCount;
            }
            set
            {
                _useMembersCount = value;
                NotifyPropertyChanged("UseMembersCount");
            }
        }

        /// <summary>
        /// Se true fa il join dei member sullo stesso livello, concatenando i codici
        /// nella forma [cod1#cod2#cod3]
        /// </summary>
        public bool JoinHierarchies
        {
            get
            {
                return _joinHierarchies;
            }
            set
            {
                _joinHierarchies = value;
                NotifyPropertyChanged("JoinHierarchies");
            }
        }

        /// <summary>
        /// Notifica un aggiornamento delle base entities.
        /// </summary>
        public void NotifyForcedBaseEntities()
        {
            // Raises the same notice as assigning the list. Callers that edit the list's contents
            // in place, which no setter can see, call this directly.
            NotifyPropertyChanged("ForcedBaseEntities");
        }

        /// <summary>
        /// Contiene i nomi delle misure da mettere in testa al file MDX
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<StringWrapper> ForcedMeasures
        {
            get
            {
                // Created on demand so the getter never returns null. Execute and the
                // serialization twin depend on that.
                if (m_ForcedMeasures == null)
                {
                    m_ForcedMeasures = new List<StringWrapper>();
                }
                return m_ForcedMeasures;
            }
            set
            {
                // Assigning null is accepted; the next read replaces it with a new empty list.
                m_ForcedMeasures = value;
                NotifyPropertyChanged("ForcedMeasures");
            }
        }

        public StringWrapper[] ForcedMeasuresForSerialization
        {
            get
            {
                // Returns a new array each time, so editing the array does not change the list.
                return ForcedMeasures.ToArray();
            }
            set
            {
                // A null array leaves the current list untouched. Otherwise the list is replaced
                // by a new one built from the array, not appended to, and the ForcedMeasures
                // setter raises its own notice as well.
                if (value != null)
                {
                    ForcedMeasures = new List<StringWrapper>(value);
                }
                NotifyPropertyChanged("ForcedMeasuresForSerialization");
            }
        }
        
        /// <summary>
        /// Contiene le base entities che vengono automaticamente sommate nel mdx.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<StringWrapper> ForcedBaseEntities
        {
            get
            {
                if (m_ForcedBaseEntities == null)
                {
                    m_ForcedBaseEntities = new List<StringWrapper>();
                }
                return m_ForcedBaseEntities;
            }
            set
            {
                m_ForcedBaseEntities = value;
                NotifyForcedBaseEntities();
            }
        }

        public StringWrapper[] ForcedBaseEntitiesForSerialization
        {
            get
            {
                // Returns a new array each read, built from the lazily created list.
                return ForcedBaseEntities.ToArray();
            }
            set
            {
                // A null array keeps the current list. Any other array replaces the list through
                // the ForcedBaseEntities setter, which also raises that property's notice.
                if (value != null)
                {
                    ForcedBaseEntities = new List<StringWrapper>(value);
                }
                NotifyPropertyChanged("ForcedBaseEntitiesForSerialization");
            }
        }

        /// <summary>
        /// Contiene le entity con associati FTOs ammessi in inclusione nell'MDX.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Dictionary<String, List<String>> IncludedEntities
        {
            get
            {
                if (m_IncludedEntities == null)
                {
                    m_IncludedEntities = new Dictionary<string, List<string>>();
                }
                return m_IncludedEntities;
            }
            set
            {
                m_IncludedEntities = value;
                NotifyPropertyChanged("IncludedEntities");
            }
        }   

        public string[][] IncludedForSerialization
        {
            get
            {
                // Builds one row per key: element 0 is the key and the rest are its values.
                // Example: {"A": ["x","y"], "B": empty} gives [["A","x","y"], ["B"]]. The number
                // of rows equals the number of keys.
                string[][] tmp = new string[IncludedEntities.Count][];
                int idx = 0;
                foreach (KeyValuePair<string, List<string>> entities in IncludedEntities)
                {
                    // A null or empty list yields a one-element row holding only the key, so the
                    // key survives a round trip and comes back with an empty list.
                    if (entities.Value != null && entities.Value.Count > 0)
                    {
                        tmp[idx] = new string[entities.Value.Count + 1];
                        tmp[idx][0] = entities.Key;
                        Array.Copy(entities.Value.ToArray(), 0, tmp[idx], 1, entities.Value.Count);
                    }
                    else
                    {
                        tmp[idx] = new string[1];
                        tmp[idx][0] = entities.Key;
                    }
                    idx++;
                }
                return tmp;
            }
            set
            {
                // Rows are added to the existing dictionary, which the getter creates if needed,
                // not swapped in as a new one. A key already present makes Dictionary.Add throw an
                // ArgumentException.
                if (value != null)
                {
                    foreach (string[] strings in value)
                    {
                        // Null rows are skipped.
                        if (strings != null)
                        {
                            IncludedEntities.Add(strings[0], new List<string>());
                            // Elements after the first become the key's values, in row order.
                            for (int i=1; i < strings.Length; i++)
                            {
                                IncludedEntities[strings[0]].Add(strings[i]);
                            }
                        }
                    }
                }
                // Both names are notified, because this setter changes the dictionary behind
                // IncludedEntities.
                NotifyPropertyChanged("IncludedForSerialization");
                NotifyPropertyChanged("IncludedEntities");
            }
        }

        /// <summary>
        /// DEPRECATA - NON PIU' USATA
        /// </summary>
        [Obsolete("Non piu' usato", true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public StringWrapper[] ForcedExcludedEntitiesForSerialization
        {
            get 
            {
                // Always reads as null, and a write only raises the notice, so any stored value is
                // dropped.
                return null;
            }
            set
            {
                NotifyPropertyChanged("ForcedExcludedEntitiesForSerialization");
            }
        }

        /// <summary>
        /// Nome della connessione
        /// </summary>
        public string ConnectionName
        {
            get
            {
                return m_ConnectionName;
            }
            set
            {
                m_ConnectionName = value;
                NotifyPropertyChanged("ConnectionName");
            }
        }

        /// <summary>
        /// Direttiva sul numero minimo di base member da discendere.
        /// </summary>
        public int MembersCutoff
        {
            get
            {
                return m_MembersCutoff;
            }
            set
            {
                m_MembersCutoff = value;
                NotifyPropertyChanged("MembersCutoff");
            }
        }

        /// <summary>
        /// Nome del Cubo
        /// </summary>
        public string CubeName
        {
            get
            {
                return m_CubeName;
            }
            set
            {
                // Only a change away from an existing name clears IncludedEntities. The first
                // assignment from null, or setting the same name again, keeps them, while setting
                // null after a name clears them.
                if (m_CubeName != null && m_CubeName != value)
                {
                    // "Resetto" la struttura delle ftos
                    IncludedEntities = null;
                }
                m_CubeName = value;
                NotifyPropertyChanged("CubeName");
            }
        }

        /// <summary>
        /// Fondere o meno dati e Definizioni Entita'
        /// </summary>
        public bool EntitiesDefsMerge
        {
            get
            {
                return m_EntitiesDefsMerge;
            }
            set
            {
                m_EntitiesDefsMerge = value;
                NotifyPropertyChanged("EntitiesDefsMerge");
            }
        }

        /// <summary>
        /// Fondere o meno dati e Membri Entita'
        /// </summary>
        public bool EntitiesMembersMerge
        {
            get
            {
                return m_EntitiesMembersMerge;
            }
            set
            {
                m_EntitiesMembersMerge = value;
                NotifyPropertyChanged("EntitiesMembersMerge");
            }
        }

        /// <summary>
        /// Fondere o meno dati e Definizioni Cubi
        /// </summary>
        public bool CubesDefsMerge
        {
            get
            {
                return m_CubesDefsMerge;
            }
            set
            {
                m_CubesDefsMerge = value;
                NotifyPropertyChanged("CubesDefsMerge");
            }
        }

        [XmlIgnore]
        public override string Detail
        {
            get
            {
                // Detail shows the cube name, and its setter ignores the value and only notifies.
                return CubeName;
            }
            set
            {
                NotifyPropertyChanged("Detail");
            }
        }

        public override string Name
        {
            get
            {
                return Localize.Me("MDX Federator");
            }
        }

        public override bool SaveContextAfterExecution
        {
            get
            {
                // The context is saved after this step runs.
                return true;
            }
        }

        public override ProcedureExecutionSide GetProcedureExecutionSide()
        {
            // This step always runs on the server side.
            return ProcedureExecutionSide.Server;
        }

        public override ProcedureActionResponse Execute(ProcedureContext context)
        {
            // Unwraps the StringWrapper lists into plain string lists for the server call. The
            // lazy getters make both lists non-null, so an action with nothing configured sends
            // empty lists.
            List<string> baseEntities = (from sw in ForcedBaseEntities
                                         select sw.String).ToList();
            List<string> forcedMeasures = (from sw in ForcedMeasures
                                           select sw.String).ToList();

            // In the initializer NextAction is computed first, then the Mdx call runs, and its
            // return value becomes ServerResponse. Arguments go in the order the server method
            // takes them.
            ProcedureActionResponse toReturn = new ProcedureActionResponse()
            {
                NextAction = context.Procedure.NextAction(this),
                ServerResponse = BoardServerProcedureInterface.Mdx(context,
                                                 DatabaseName,
                                                 context.Procedure.Description,
                                                 context.User,
                                                 CubeName,
                                                 ConnectionName,
                                                 EntitiesDefsMerge,
                                                 EntitiesMembersMerge,
                                                 CubesDefsMerge,
                                                 baseEntities,
                                                 MembersCutoff,
                                                 IncludedEntities,
                                                 forcedMeasures,
                                                 IsBW,
                                                 UseMembersCount,
                                                 JoinHierarchies,
                                                 CodeDescWidth,
                                                 RollUpHierarchies,
                                                 CodeDescIncrement,
                                                 CheckHierarchiesConsistency,
                                                 MembersToSample)
            };

            return toReturn;
        }
    
    }
}
