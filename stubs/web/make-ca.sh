#!/usr/bin/env bash
# Stands in for the public certificate authorities of the https sites the stand-in answers for:
# makes a local CA and a certificate from it for each such host in stubs/web/ca/ (not committed;
# server.py reads ca/<host>.pem on CONNECT), and has the system and Mono trust the CA. As root.
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p ca
[ -f ca/ca.crt ] || openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=Local stand-in CA" \
    -keyout ca/ca.key -out ca/ca.crt 2>/dev/null
for host in passport.58.com www.ganji.com; do
    [ -f ca/$host.pem ] && continue
    openssl req -newkey rsa:2048 -nodes -subj "/CN=$host" -keyout ca/$host.key -out ca/$host.csr 2>/dev/null
    printf "subjectAltName=DNS:%s\n" $host > ca/$host.ext
    openssl x509 -req -in ca/$host.csr -CA ca/ca.crt -CAkey ca/ca.key -CAcreateserial -days 825 \
        -extfile ca/$host.ext -out ca/$host.crt 2>/dev/null
    cat ca/$host.crt ca/$host.key > ca/$host.pem
done
cp ca/ca.crt /usr/local/share/ca-certificates/stand-in-ca.crt
update-ca-certificates >/dev/null 2>&1
cert-sync --quiet /etc/ssl/certs/ca-certificates.crt
