/*
 * Round-trip tests for SerializerImpl over every protobuf contract class in the data-model
 * assembly. MessageTypes feeds each class to the theory, and Fill builds a fully populated
 * instance of it. Deserialize picks the generic read method for the runtime type. Results are
 * compared as System.Text.Json text, and the raw bytes are compared against a fresh protobuf-net
 * RuntimeTypeModel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using PeldeRen;
using ProtoBuf;
using ProtoBuf.Meta;
using ProtoDataModel;
using Xunit;

public class SerializerImplTests
{
    /// <summary>
    /// Yields one argument row for each class that carries ProtoContract and lives in the same
    /// assembly as ErrorMessage; structs and non-contract classes are skipped.
    /// </summary>
    public static IEnumerable<object[]> MessageTypes()
    {
        return typeof(ErrorMessage).Assembly.GetTypes()
            .Where(t => t.IsClass && t.IsDefined(typeof(ProtoContractAttribute)))
            .Select(t => new object[] { t });
    }

    // Every message type, every member populated, through streams and base64; the bytes must also
    // equal what protobuf-net's own model writes from the 002 attributes.
    [Theory, MemberData(nameof(MessageTypes))]
    public void EveryMessageRoundTrips(Type type)
    {
        SerializerImpl serializer = new SerializerImpl();
        object written = Fill(type, 0);
        MemoryStream stream = serializer.serializeToStream(written);
        // Rewinds so reading starts at the first byte, whatever position the write left; ToArray
        // later ignores the position, so the byte comparison is unaffected by the read.
        stream.Position = 0;
        object fromStream = Deserialize(serializer, "deserializeFromStream", type, stream);
        object fromBase64 = Deserialize(serializer, "deserializeFromBase64", type, serializer.serializeToBase64(written));
        // Comparing JSON text rather than the objects checks member values without needing Equals
        // overrides on the message classes.
        Assert.Equal(Json(written), Json(fromStream));
        Assert.Equal(Json(written), Json(fromBase64));
        MemoryStream reference = new MemoryStream();
        RuntimeTypeModel.Create().Serialize(reference, written);
        Assert.Equal(reference.ToArray(), stream.ToArray());
    }

    // A redemption that leaves the user no coins reads back as 0, not as a missing balance.
    [Fact]
    public void ZeroCoinsBalanceRoundTrips()
    {
        SerializerImpl serializer = new SerializerImpl();
        string written = serializer.serializeToBase64(new RedemptionResponseMessage { redeemedProduct = new StoreProductMessage(), newCoinsBalance = 0 });
        Assert.Equal(0, serializer.deserializeFromBase64<RedemptionResponseMessage>(written).newCoinsBalance);
    }

    static object Deserialize(SerializerImpl serializer, string method, Type type, object input)
    {
        // The message type is only known at run time, so the open generic method is looked up by
        // name and closed over it before being invoked with the single input argument.
        return typeof(SerializerImpl).GetMethod(method).MakeGenericMethod(type).Invoke(serializer, new[] { input });
    }

    static string Json(object value)
    {
        // Serializing with the runtime type includes every public property of the concrete message
        // rather than only those of object.
        return JsonSerializer.Serialize(value, value.GetType());
    }

    // Builds a value with every ProtoMember set to a non-default value; lists and arrays get two.
    internal static object Fill(Type type, int seed)
    {
        // For seed 3 this gives "v3+/="; int and long get seed+1 and floating types seed+0.5, so
        // seed 0 still yields non-default numbers.
        if (type == typeof(string)) return "v" + seed + "+/=";
        if (type == typeof(int) || type == typeof(long)) return Convert.ChangeType(seed + 1, type);
        if (type == typeof(float) || type == typeof(double)) return Convert.ChangeType(seed + 0.5, type);
        if (type == typeof(bool)) return true;
        if (type.IsEnum)
        {
            Array values = Enum.GetValues(type);
            // Index is (seed+1) modulo the value count: seed 0 on a three-value enum picks the
            // second value.
            return values.GetValue((seed + 1) % values.Length);
        }
        // Nullable members get a filled underlying value, so none of them is left null.
        if (Nullable.GetUnderlyingType(type) != null) return Fill(Nullable.GetUnderlyingType(type), seed);
        if (type.IsArray)
        {
            Array array = Array.CreateInstance(type.GetElementType(), 2);
            for (int i = 0; i < 2; i++) array.SetValue(Fill(type.GetElementType(), seed + i + 1), i);
            return array;
        }
        object value = Activator.CreateInstance(type);
        if (value is IList list)
        {
            // Elements take their type from the first generic argument and get seeds seed+1 and
            // seed+2, the same as array elements.
            for (int i = 0; i < 2; i++) list.Add(Fill(type.GetGenericArguments()[0], seed + i + 1));
            return list;
        }
        foreach (PropertyInfo property in type.GetProperties().Where(p => p.IsDefined(typeof(ProtoMemberAttribute))))
        {
            // Adding the member's tag to the seed makes sibling members differ: at seed 0, an int
            // member with tag 2 is filled with 3.
            property.SetValue(value, Fill(property.PropertyType, seed + property.GetCustomAttribute<ProtoMemberAttribute>().Tag));
        }
        return value;
    }
}
