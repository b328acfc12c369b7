// Stand-in: the Pkcs11Interop 3.x high-level API (Pkcs11, Slot, Session, ObjectAttribute, ObjectHandle,
// Mechanism, TokenInfo, SlotInfo) with just the members that 003 BriroZa calls (KeyAccess.cs, FrmSlots.cs).
// Only Pkcs11Interop 5.3.0 is served; every call is handed on to it through Pkcs11InteropFactories.
using System;
using System.Collections.Generic;
using System.Linq;
using Net.Pkcs11Interop.Common;

namespace Net.Pkcs11Interop.HighLevelAPI
{
	public class Pkcs11 : IDisposable
	{
		internal static readonly Pkcs11InteropFactories Factories = new Pkcs11InteropFactories();
		private readonly IPkcs11Library lib;

		public bool Disposed { get; private set; }

		/// useOsLocking true: the library is opened for a multithreaded application.
		public Pkcs11(string libraryPath, bool useOsLocking)
		{
			lib = Factories.Pkcs11LibraryFactory.LoadPkcs11Library(Factories, libraryPath, useOsLocking ? AppType.MultiThreaded : AppType.SingleThreaded);
		}

		public List<Slot> GetSlotList(bool tokenPresent)
		{
			return lib.GetSlotList(tokenPresent ? SlotsType.WithTokenPresent : SlotsType.WithOrWithoutTokenPresent).Select(s => new Slot(s)).ToList();
		}

		public void Dispose()
		{
			if (Disposed) return;
			lib.Dispose();
			Disposed = true;
		}
	}

	public class Slot
	{
		private readonly ISlot slot;
		internal Slot(ISlot slot) { this.slot = slot; }

		public TokenInfo GetTokenInfo() { return new TokenInfo(slot.GetTokenInfo()); }
		public SlotInfo GetSlotInfo() { return new SlotInfo(slot.GetSlotInfo()); }

		/// readOnly true opens a read-only session, as in 3.x.
		public Session OpenSession(bool readOnly)
		{
			return new Session(slot.OpenSession(readOnly ? SessionType.ReadOnly : SessionType.ReadWrite));
		}

		public void CloseSession(Session session) { slot.CloseSession(session.session); }
		public void CloseAllSessions() { slot.CloseAllSessions(); }
	}

	public class Session
	{
		internal readonly ISession session;
		internal Session(ISession session) { this.session = session; }

		public List<ObjectHandle> FindAllObjects(List<ObjectAttribute> attributes)
		{
			return session.FindAllObjects(attributes.Select(a => a.attribute).ToList()).Select(h => new ObjectHandle(h)).ToList();
		}

		public List<ObjectAttribute> GetAttributeValue(ObjectHandle objectHandle, List<CKA> attributes)
		{
			return session.GetAttributeValue(objectHandle.handle, attributes).Select(a => new ObjectAttribute(a)).ToList();
		}

		public void Login(CKU userType, byte[] pin) { session.Login(userType, pin); }
		public void Logout() { session.Logout(); }
		public void CloseSession() { session.CloseSession(); }

		public byte[] Sign(Mechanism mechanism, ObjectHandle keyHandle, byte[] data)
		{
			return session.Sign(mechanism.mechanism, keyHandle.handle, data);
		}
	}

	public class ObjectAttribute
	{
		internal readonly IObjectAttribute attribute;
		internal ObjectAttribute(IObjectAttribute attribute) { this.attribute = attribute; }

		public ObjectAttribute(CKA type, CKO value) : this(Pkcs11.Factories.ObjectAttributeFactory.Create(type, value)) { }
		public ObjectAttribute(CKA type, bool value) : this(Pkcs11.Factories.ObjectAttributeFactory.Create(type, value)) { }
		public ObjectAttribute(CKA type, string value) : this(Pkcs11.Factories.ObjectAttributeFactory.Create(type, value)) { }
		public ObjectAttribute(CKA type, byte[] value) : this(Pkcs11.Factories.ObjectAttributeFactory.Create(type, value)) { }

		public ulong Type { get { return attribute.Type; } }
		public byte[] GetValueAsByteArray() { return attribute.GetValueAsByteArray(); }
		public string GetValueAsString() { return attribute.GetValueAsString(); }
	}

	public class ObjectHandle
	{
		internal readonly IObjectHandle handle;
		internal ObjectHandle(IObjectHandle handle) { this.handle = handle; }
	}

	public class Mechanism
	{
		internal readonly IMechanism mechanism;
		public Mechanism(CKM type) { mechanism = Pkcs11.Factories.MechanismFactory.Create(type); }
	}

	public class TokenInfo
	{
		private readonly ITokenInfo info;
		internal TokenInfo(ITokenInfo info) { this.info = info; }

		public string Label { get { return info.Label; } }
		public ITokenFlags TokenFlags { get { return info.TokenFlags; } }
	}

	public class SlotInfo
	{
		private readonly ISlotInfo info;
		internal SlotInfo(ISlotInfo info) { this.info = info; }

		public string SlotDescription { get { return info.SlotDescription; } }
	}
}
