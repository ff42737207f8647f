using System;
using System.Threading;
using System.Collections ;

namespace DrareNo
{

    /// <summary>
    /// Portier d'accès à un verrou lecture / écriture nommé.
    /// Les verrous sont partagés par nom : tous les portiers obtenus avec le même nom
    /// utilisent le même verrou.
    /// On n'instancie jamais directement un RWLock, on obtient un portier avec le comportement voulu
    /// (Lock, Enter, Leave) en appelant RWLock.GetLock (lockName).
    /// Un portier ne peut être verrouillé qu'une fois à la fois, soit en lecture soit en écriture.
    /// </summary>
    public class RWLock
    {
        /// <summary>
        /// This is shared by every thread and never pruned. Each name maps to a single MyRWLock for
        /// the life of the process.
        /// </summary>
        static Hashtable locksList = new Hashtable();

        /// <summary>
        /// Instantie un lock et renvoie le portier associe.
        /// On peut appeller autant de fois la methode que necessaire
        /// </summary>
        /// <param name="id">Nom du verrou</param>
        /// <returns>Un nouveau portier sur le verrou</returns>
        public static RWLock GetLock(string id)
        {
            MyRWLock rwLock;
            // Lookup and insert happen under one lock, so two threads asking for a new name get
            // the same underlying lock.
            lock (locksList)
            {
                rwLock = (MyRWLock)locksList[id];
                if (rwLock == null)
                {
                    rwLock = new MyRWLock();
                    locksList.Add (id, rwLock);
                }
                return new RWLock (rwLock);
            }
        }

        bool lockedForReading = false;
        bool lockedForWriting = false;
        readonly MyRWLock rwLock;

        private RWLock(MyRWLock myLock)
        {
            this.rwLock = myLock;
        }

        /// <summary>
        /// Entre en lecture dans la zone critique, en attendant sans limite de temps.
        /// </summary>
        public void Enter()
        {
            this.Enter(-1);
        }

        /// <summary>
        /// Enter dans la zone critique sous lock.
        /// Si un Lock est pris par une autre thread, on est bloque
        /// </summary>
        /// <param name="millisecondsTimeout">Si on ne peut pas passer la zone critique, attend cette duree avant d'expirer</param>
        public void Enter(int millisecondsTimeout)
        {
            // A gatekeeper tracks only one hold at a time. Nested Enter or Lock on the same
            // instance throws instead of re-entering.
            if (!lockedForReading && !lockedForWriting)
            {
                // The flag is set only after acquisition returns, so a timeout that throws leaves
                // this gatekeeper unlocked.
                rwLock.AcquireReaderLock(millisecondsTimeout) ;
                lockedForReading = true ;
            }
            else
            {
                if (lockedForReading)
                    throw new Exception("Cannot execute Enter(), the RWLock is already locked for reading") ;
                if (lockedForWriting)
                    throw new Exception("Cannot execute Enter(), the RWLock is already locked for writing") ;
            }
        }

        /// <summary>
        /// Verrouille en écriture, en attendant sans limite de temps.
        /// </summary>
        public void Lock()
        {
            this.Lock(-1);
        }
        
        /// <summary>
        /// Ferme le lock en mode Ecriture.
        /// Leve une exception si ce portier est deja verrouille.
        /// </summary>
        /// <param name="millisecondsTimeout">Si on ne peut pas s'enfermer, attendre ce delai avant d'expirer</param>
        public void Lock(int millisecondsTimeout)
        {
            if (!lockedForReading && !lockedForWriting)
            {
                rwLock.AcquireWriterLock (millisecondsTimeout) ;
                lockedForWriting = true ;
            }
            else
            {
                if (lockedForReading)
                    throw new Exception("Cannot execute Enter(), the RWLock is already locked for reading") ;
                if (lockedForWriting)
                    throw new Exception("Cannot execute Enter(), the RWLock is already locked for writing") ;
            }
        }

        /// <summary>
        /// Quiite la zone critique. En fonction de la facon dont ce portier a ete verrouille, quitte la zone
        /// soit en lecture seule soit en ecriture
        /// @note un portier ne peut etre verrouille qu'une fois, soit en lecture seule soit en ecriture
        /// ce qui prohibe l'emploi des zone critiques imbriques
        /// </summary>
        public void Leave()
        {
            // Leave on an unlocked gatekeeper does nothing, so calling it twice does no harm.
            if (lockedForReading)
            {
                rwLock.ReleaseReaderLock ();
                lockedForReading = false;
            }
            if (lockedForWriting)
            {
                rwLock.ReleaseWriterLock();
                lockedForWriting = false;
            }
        }

        /// <summary>
        /// Determine si des threads attendent de verrouiller cette ressource en ecriture
        /// @note : est soumise a race condition
        /// </summary>
        public bool LockPending
        {
            // The count can change right after it is read, so the value is only a hint.
            get { return rwLock.WritersWaitingToAcquireWriterLock != 0 ; }
        }
    }
}
