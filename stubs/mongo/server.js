// Stand-in for a MongoDB server: the part of MongoDB 2.4's wire protocol that mongocsharpdriver 1.9.2
// sends for ScoresLib's MongoScoreStore (commands ping, ismaster, buildinfo, count, drop; OP_QUERY, OP_UPDATE,
// OP_DELETE). Collections live in memory until the process ends. BSON is the `bson` package's, query
// matching the `mingo` package's. Binds 127.0.0.1; port from the first argument, MONGO_PORT or 27017.
'use strict';
const net = require('net');
const { serialize, deserialize, ObjectId } = require('bson');
const { Query } = require('mingo');

const OP_REPLY = 1, OP_UPDATE = 2001, OP_QUERY = 2004, OP_DELETE = 2006;
const port = Number(process.argv[2] || process.env.MONGO_PORT || 27017);
const collections = new Map(); // 'db.collection' -> [{ raw, doc }]
let nextRequestId = 1;

function readDoc(buf, pos) {
    const raw = buf.subarray(pos, pos + buf.readInt32LE(pos));
    return { raw, doc: deserialize(raw), end: pos + raw.length };
}

function readName(buf, pos) {
    const end = buf.indexOf(0, pos);
    return { name: buf.toString('utf8', pos, end), end: end + 1 };
}

function find(ns, filter) {
    const query = new Query(filter);
    return (collections.get(ns) || []).filter(e => query.test(e.doc));
}

function command(db, cmd) {
    const name = Object.keys(cmd)[0];
    switch (name.toLowerCase()) {
        case 'ping':
            return { ok: 1 };
        case 'ismaster':
            return { ismaster: true, maxBsonObjectSize: 16 * 1024 * 1024, maxMessageSizeBytes: 48000000, ok: 1 };
        case 'buildinfo':
            // below 2.6 the driver writes with OP_UPDATE / OP_DELETE, which get no reply
            return { version: '2.4.14', gitVersion: 'none', sysInfo: 'stand-in', bits: 64, ok: 1 };
        case 'count':
            return { n: find(db + '.' + cmd[name], cmd.query || {}).length, ok: 1 };
        case 'drop': {
            const ns = db + '.' + cmd[name];
            if (!collections.delete(ns))
                return { ok: 0, errmsg: 'ns not found' };
            return { ns, nIndexesWas: 1, ok: 1 };
        }
        default:
            return { ok: 0, errmsg: 'no such cmd: ' + name };
    }
}

function reply(socket, responseTo, docs, flags) {
    const body = docs.map(d => Buffer.isBuffer(d) ? d : serialize(d));
    const head = Buffer.alloc(36);
    head.writeInt32LE(36 + body.reduce((n, b) => n + b.length, 0), 0);
    head.writeInt32LE(nextRequestId++, 4);
    head.writeInt32LE(responseTo, 8);
    head.writeInt32LE(OP_REPLY, 12);
    head.writeInt32LE(flags || 0, 16);
    head.writeBigInt64LE(0n, 20); // cursor id: every answer is whole
    head.writeInt32LE(0, 28);
    head.writeInt32LE(docs.length, 32);
    socket.write(Buffer.concat([head, ...body]));
}

function onQuery(socket, requestId, msg) {
    const { name: ns, end } = readName(msg, 20);
    const skip = msg.readInt32LE(end), limit = msg.readInt32LE(end + 4);
    const { doc: query } = readDoc(msg, end + 8);
    const dot = ns.indexOf('.');
    try {
        if (ns.slice(dot + 1) === '$cmd')
            return reply(socket, requestId, [command(ns.slice(0, dot), query)]);
        const found = find(ns, query).map(e => e.raw);
        reply(socket, requestId, found.slice(skip, limit < 0 ? skip - limit : undefined));
    } catch (e) {
        reply(socket, requestId, [{ $err: e.message, code: 2 }], 2); // QueryFailure
    }
}

function onUpdate(msg) {
    const { name: ns, end } = readName(msg, 20);
    const flags = msg.readInt32LE(end);
    const selector = readDoc(msg, end + 4);
    const update = readDoc(msg, selector.end);
    const hits = find(ns, selector.doc);
    for (const hit of (flags & 2) ? hits : hits.slice(0, 1)) {
        hit.doc = { _id: hit.doc._id, ...update.doc };
        hit.raw = '_id' in update.doc ? update.raw : serialize(hit.doc);
    }
    if (hits.length || !(flags & 1))
        return;
    let entry = update;
    if (!('_id' in update.doc)) {
        const id = '_id' in selector.doc ? selector.doc._id : new ObjectId();
        entry = { doc: { _id: id, ...update.doc } };
        entry.raw = serialize(entry.doc);
    }
    if (!collections.has(ns))
        collections.set(ns, []);
    collections.get(ns).push({ raw: entry.raw, doc: entry.doc });
}

function onDelete(msg) {
    const { name: ns, end } = readName(msg, 20);
    const flags = msg.readInt32LE(end);
    const { doc: selector } = readDoc(msg, end + 4);
    const hits = find(ns, selector);
    const gone = new Set((flags & 1) ? hits.slice(0, 1) : hits);
    if (collections.has(ns))
        collections.set(ns, collections.get(ns).filter(e => !gone.has(e)));
}

const server = net.createServer(socket => {
    let pending = Buffer.alloc(0);
    socket.on('data', chunk => {
        pending = Buffer.concat([pending, chunk]);
        while (pending.length >= 16 && pending.length >= pending.readInt32LE(0)) {
            const msg = pending.subarray(0, pending.readInt32LE(0));
            pending = pending.subarray(msg.length);
            const requestId = msg.readInt32LE(4), opCode = msg.readInt32LE(12);
            if (opCode === OP_QUERY)
                onQuery(socket, requestId, msg);
            else if (opCode === OP_UPDATE)
                onUpdate(msg);
            else if (opCode === OP_DELETE)
                onDelete(msg);
            else
                console.error('mongo stand-in: op code ' + opCode + ' not served');
        }
    });
    socket.on('error', () => {});
});
server.listen(port, '127.0.0.1', () => console.log('mongo stand-in listening on 127.0.0.1:' + port));
