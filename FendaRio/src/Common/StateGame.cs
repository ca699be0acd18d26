/*
 * Implements a one-way state machine in which each accepted transition creates a new State object
 * that links back through prev to the one it left. Allowed moves are Open to Ending or PreCollect,
 * PreCollect to Collecting, Collecting or Ending to Close, and none from Close. Any other request
 * returns the current state unchanged. StateManegerBase holds the current state and replaces it
 * with whatever SwitchOp returns, so InitState must be called before NextState.
 */
using System;

namespace FendaRio.Common
{
    //状态基类
    public class State
    {
        /// <summary>
        /// Set by SwitchOp to the state it returns; it equals this when the request was refused.
        /// </summary>
        public State next = null;

        public State prev = null;

        public STATUS status;

        private OnAction deleAction;

        public State()
        {

        }

        /// <summary>
        /// Assigning a handler runs it at once with this state as its argument; assigning null
        /// stores it and runs nothing. DoAction can run the stored handler again later.
        /// </summary>
        public OnAction DeleAction
        {
            get
            {
                return deleAction;
            }
            set
            {
                deleAction = value;
                DoAction();
            }
        }

        public void DoAction()
        {
            if (deleAction == null)
                return;
            deleAction(this);
        }

        /// <summary>
        /// The base state accepts no transition and returns null, which NextState then stores as
        /// the current state.
        /// </summary>
        public virtual State SwitchOp(STATUS nSelect)
        {
            return null;
        }

        public delegate void OnAction(State st);
    }

    public class Open : State
    {
        public Open(State prevstate)
        {
            prev = prevstate;
            status = STATUS.OPEN;
            Console.WriteLine("->Open!");
        }

        /// <summary>
        /// Example: SwitchOp(PRECOLLECT) returns a new PreCollect whose prev is this Open, while
        /// SwitchOp(CLOSE) is not listed here and returns this Open.
        /// </summary>
        public override State SwitchOp(STATUS nSelect)
        {
            switch (nSelect)
            {
                case STATUS.ENDING:
                    next = new Ending(this);
                    break;
                case STATUS.PRECOLLECT:
                    next = new PreCollect(this);
                    break;
                default:
                    next = this;
                    break;
            }
            return next;
        }
    }

    public class Ending : State
    {
        public Ending(State prevstate)
        {
            prev = prevstate;
            status = STATUS.ENDING;
            Console.WriteLine("->Ending!");
        }

        public override State SwitchOp(STATUS nSelect)
        {
            switch (nSelect)
            {
                case STATUS.CLOSE:
                    next = new Close(this);
                    break;
                default:
                    next = this;
                    break;
            }
            return next;
        }
    }

    public class Collecting : State
    {
        public Collecting(State prevstate)
        {
            prev = prevstate;
            status = STATUS.COLLECTING;
            Console.WriteLine("->Collecting!");
        }

        public override State SwitchOp(STATUS nSelect)
        {
            switch (nSelect)
            {
                case STATUS.CLOSE:
                    next = new Close(this);
                    break;
                default:
                    next = this;
                    break;
            }
            return next;
        }
    }

    public class PreCollect : State
    {
        public PreCollect(State prevstate)
        {
            prev = prevstate;
            status = STATUS.PRECOLLECT;
            Console.WriteLine("->PreCollect!");
        }

        public override State SwitchOp(STATUS nSelect)
        {
            switch (nSelect)
            {
                case STATUS.COLLECTING:
                    next = new Collecting(this);
                    break;
                default:
                    next = this;
                    break;
            }
            return next;
        }
    }

    public class Close : State
    {
        public Close(State prevstate)
        {
            prev = prevstate;
            status = STATUS.CLOSE;
            Console.WriteLine("->Close!");
        }

        /// <summary>
        /// Terminal: every request returns this same Close state.
        /// </summary>
        public override State SwitchOp(STATUS nSelect)
        {
            next = this;
            return next;
        }
    }

    //状态管理类   
    public class StateManegerBase
    {
        State st = null;

        StateManegerBase subManager = null;

        public void InitState(State pstate)
        {
            st = pstate;
        }

        StateManegerBase subStateManager
        {
            get
            {
                return subManager;
            }

            set
            {
                subManager = value;
            }
        }

        private void SetCurrentState(State state)
        {
            st = state;
        }

        public State GetCurrentState()
        {
            return st;
        }

        /// <summary>
        /// Throws NullReferenceException if InitState was not called, because st is still null. The
        /// returned state becomes current even when it is the same object, so a caller can compare
        /// it with the previous state to see whether the move was accepted.
        /// </summary>
        public State NextState(STATUS nextStatus)
        {
            State nextState = st.SwitchOp(nextStatus);
            SetCurrentState(nextState);

            return nextState;
        }
    }

    public class StateManeger : StateManegerBase
    {

    }
}
