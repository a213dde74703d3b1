# Stand-in for SQL Server: a TDS server on 127.0.0.1:1433 that runs the SQL it gets on sqlite3.
import os, socket, sqlite3, struct, threading

HERE = os.path.dirname(__file__)
COLLATION = b"\x09\x04\xd0\x00\x34"
dbs, lock = {}, threading.Lock()

def u(text):
    return text.encode("utf-16-le")

def db(name):
    if name not in dbs:
        dbs[name] = sqlite3.connect(":memory:", check_same_thread=False)
        for f in ("schema", name):
            if os.path.exists(f"{HERE}/{f}.sql"):
                dbs[name].executescript(open(f"{HERE}/{f}.sql").read())
    return dbs[name]

def receive(s):
    data = b""
    while True:
        head = s.recv(8, socket.MSG_WAITALL)
        if len(head) < 8:
            return None, None
        data += s.recv(struct.unpack(">H", head[2:4])[0] - 8, socket.MSG_WAITALL)
        if head[1] & 1:
            return head[0], data

def send(s, body):
    for i in range(0, len(body), 4000):
        part = body[i:i + 4000]
        s.sendall(struct.pack(">BBHHBB", 4, i + 4000 >= len(body), len(part) + 8, 0, 1, 0) + part)

def done(status, count):
    return b"\xfd" + struct.pack("<HHQ", status, 0xC1, count)

def answer(cur):
    out, count = b"", 0
    if cur.description:
        out = b"\x81" + struct.pack("<H", len(cur.description))
        for d in cur.description:
            out += struct.pack("<IHBH", 0, 1, 0xE7, 8000) + COLLATION + bytes([len(d[0])]) + u(d[0])
        for row in cur:
            count += 1
            out += b"\xd1" + b"".join(b"\xff\xff" if v is None else struct.pack("<H", len(u(str(v)))) + u(str(v)) for v in row)
    return out + done(0x10, count)

def run(kind, data):
    p = struct.unpack("<I", data[:4])[0]
    if kind == 1:
        return data[p:].decode("utf-16-le"), {}
    p += 6
    params = {}
    while p < len(data):
        name = data[p + 1:p + 1 + 2 * data[p]].decode("utf-16-le").lstrip("@")
        p += 2 * data[p] + 12
        n = struct.unpack("<H", data[p - 2:p])[0]
        params.setdefault(name, data[p:p + n].decode("utf-16-le"))
        p += n
    return params[""], params

def serve(s):
    con = None
    while True:
        kind, data = receive(s)
        if kind is None:
            return s.close()
        if kind == 0x12:
            send(s, struct.pack(">BHHBHHB", 0, 11, 6, 1, 17, 1, 255) + bytes(6) + b"\x02")
        elif kind == 0x10:
            off, n = struct.unpack("<HH", data[68:72])
            with lock:
                con = db(data[off:off + 2 * n].decode("utf-16-le"))
            send(s, b"\xe3\x08\x00\x07\x05" + COLLATION + b"\0\xad\x10\x00\x01\x74\x00\x00\x04\x03" + u("sql") + bytes(4) + done(0, 0))
        elif kind in (1, 3):
            with lock:
                send(s, answer(con.execute(*run(kind, data))))

server = socket.create_server(("127.0.0.1", 1433))
while True:
    threading.Thread(target=serve, args=(server.accept()[0],), daemon=True).start()
